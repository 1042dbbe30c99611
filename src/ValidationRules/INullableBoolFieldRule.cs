namespace AppService.Frameworks.Validation.ValidationRules
{
	/// <summary>
	/// Nullable bool rule; copies read only IsRequired.
	/// </summary>
	public interface INullableBoolFieldRule : IFieldRule
	{
	}
}
