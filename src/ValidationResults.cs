using System.Collections.Generic;
using System.Linq;

namespace AppService.Frameworks.Validation
{
    /// <summary>
    /// Mutable list of error messages; an empty list means valid.
    /// </summary>
    public class ValidationResults
    {
        /// <summary>
        /// Contains all of the validation errors.
        /// </summary>
        private readonly List<ValidationResult> _errors = new List<ValidationResult>();

        /// <summary>
        /// Allows you to retrieve the list of errors.
        /// </summary>
        public IList<ValidationResult> Errors => _errors;

        /// <summary>
        /// Can be used to indicate whether validation succeeded.
        /// </summary>
        public virtual bool IsValid => Errors.Count == 0;

        /// <summary>
        /// Creates a new instance of the <see cref="ValidationResults.ValidationResults"/> class.
        /// </summary>
        public ValidationResults()
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="ValidationResults.ValidationResults"/> class.
        /// </summary>
        public ValidationResults(IEnumerable<ValidationResult> failures)
        {
            // Only add non-null failures.
            if (failures != null)
            {
                // Null entries are dropped, so Errors never holds null from this constructor.
                _errors.AddRange(failures.Where(failure => failure != null));
            }
        }

        public static ValidationResults CreateFromError(string error)
        {
            return new ValidationResults(new[] { new ValidationResult(error) });
        }

        public static ValidationResults CreateFromErrors(params string[] errors)
        {
            // A null array gives an empty list, which is valid.
            return new ValidationResults(errors?.Select(x => new ValidationResult(x)));
        }
    }
}
