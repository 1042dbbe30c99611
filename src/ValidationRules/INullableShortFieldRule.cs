namespace AppService.Frameworks.Validation.ValidationRules
{
	/// <summary>
	/// Nullable short rule; copies read only IsRequired.
	/// </summary>
	public interface INullableShortFieldRule : IFieldRule
	{
	}
}
