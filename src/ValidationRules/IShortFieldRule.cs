/*
 * Field rule for short values, with nullable lower and upper bounds.
 */
namespace AppService.Frameworks.Validation.ValidationRules
{
	public interface IShortFieldRule : IFieldRule
	{
		short? Minimum { get; }

		short? Maximum { get; }
	}
}
