/*
 * Declares the repository passed to LoadDynamicFields, whose CanLookupRequiredFields flag gates
 * that call.
 */
namespace AppService.Frameworks.Validation.Repositories
{
    public interface IRequiredFieldsRepository
    {
        bool GetRequiredField(string formName, string field, bool defaultValue);
        bool CanLookupRequiredFields { get; }
    }
}
