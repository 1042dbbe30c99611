namespace AppService.Frameworks.Validation.ValidationRules
{
	/// <summary>
	/// Enum rule; copies read only IsRequired.
	/// </summary>
	public interface IEnumFieldRule : IFieldRule
	{
	}
}
