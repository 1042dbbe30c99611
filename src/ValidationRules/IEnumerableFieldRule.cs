/*
 * Field rule for collections: whether an empty one is allowed, plus metadata for its elements.
 */
using AppService.Frameworks.Validation.ModelMetadata;

namespace AppService.Frameworks.Validation.ValidationRules
{
	public interface IEnumerableFieldRule : IFieldRule
	{
		bool AllowsEmpty { get; }

		IModelMetadata ElementMetadata { get; }
	}
}
