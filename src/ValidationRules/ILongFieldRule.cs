/*
 * Field rule for long values, with nullable lower and upper bounds.
 */
namespace AppService.Frameworks.Validation.ValidationRules
{
	public interface ILongFieldRule : IFieldRule
	{
		long? Minimum { get; }

		long? Maximum { get; }
	}
}
