/*
 * String length rule with nullable minimum and maximum lengths; it declares its own required flag
 * rather than extending IFieldRule.
 */
namespace AppService.Frameworks.Validation.ValidationRules
{
	public interface IStringFieldRule
	{
		bool IsRequired { get; }

		int? MinLength { get; }

		int? MaxLength { get; }
	}
}
