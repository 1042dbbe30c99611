/*
 * Field rule for int values, with nullable lower and upper bounds.
 */
namespace AppService.Frameworks.Validation.ValidationRules
{
	public interface IIntegerFieldRule : IFieldRule
	{
		int? Minimum { get; }

		int? Maximum { get; }
	}
}
