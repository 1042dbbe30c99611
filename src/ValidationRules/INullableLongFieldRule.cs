namespace AppService.Frameworks.Validation.ValidationRules
{
	/// <summary>
	/// Nullable long rule; copies read only IsRequired.
	/// </summary>
	public interface INullableLongFieldRule : IFieldRule
	{
	}
}
