namespace AppService.Frameworks.Validation.ValidationRules
{
	/// <summary>
	/// Bool rule; copies read only IsRequired.
	/// </summary>
	public interface IBoolFieldRule : IFieldRule
	{
	}
}
