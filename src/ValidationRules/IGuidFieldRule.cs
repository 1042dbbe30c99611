namespace AppService.Frameworks.Validation.ValidationRules
{
	/// <summary>
	/// Guid rule; copies read only IsRequired.
	/// </summary>
	public interface IGuidFieldRule : IFieldRule
	{
	}
}
