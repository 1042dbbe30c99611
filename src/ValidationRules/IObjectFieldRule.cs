/*
 * Field rule for a nested object value, exposing model metadata for that value.
 */
using AppService.Frameworks.Validation.ModelMetadata;

namespace AppService.Frameworks.Validation.ValidationRules
{
	public interface IObjectFieldRule : IFieldRule
	{
		IModelMetadata ElementMetadata { get; }
	}
}
