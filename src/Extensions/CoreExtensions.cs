using System.Collections.Generic;
using System.Linq;
using Mapster;

namespace AppService.Frameworks.Core.Extensions
{
    public static class CoreExtensions
    {
        /// <summary>
        /// A null sequence becomes an empty one.
        /// </summary>
        public static IEnumerable<T> GetEmptyIfNull<T>(this IEnumerable<T> source)
        {
            return source ?? Enumerable.Empty<T>();
        }

        /// <summary>
        /// Drops the null items.
        /// </summary>
        public static IEnumerable<T> ExceptNulls<T>(this IEnumerable<T> source)
        {
            return source.Where(item => item != null);
        }

        /// <summary>
        /// Maps the value to a new TTarget by matching member names.
        /// </summary>
        public static TTarget Map<TTarget>(this object source)
        {
            return source.Adapt<TTarget>();
        }
    }
}
