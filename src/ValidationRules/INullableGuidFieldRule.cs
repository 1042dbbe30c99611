namespace AppService.Frameworks.Validation.ValidationRules
{
	/// <summary>
	/// Nullable Guid rule; copies read only IsRequired.
	/// </summary>
	public interface INullableGuidFieldRule : IFieldRule
	{
	}
}
