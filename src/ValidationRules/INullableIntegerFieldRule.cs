namespace AppService.Frameworks.Validation.ValidationRules
{
	/// <summary>
	/// Nullable int rule; copies read only IsRequired.
	/// </summary>
	public interface INullableIntegerFieldRule : IFieldRule
	{
	}
}
