/*
 * Resolves metadata for any model type; used for nested and element rules.
 */
using AppService.Frameworks.Validation.ModelMetadata;

namespace AppService.Frameworks.Validation.Repositories
{
    public interface IModelMetadataRepository
    {
        IModelMetadata<T> GetModelMetadata<T>();
    }
}
