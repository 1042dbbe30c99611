/*
 * Converts FluentValidation results into this library's ValidationResults, and copies the errors
 * of a failed CommandResult back into a FluentValidation result.
 */
using System.Linq;
using FluentValidation.Results;

namespace AppService.Frameworks.Validation
{
    public static class FluentValidationResultExtensions
    {
        public static ValidationResults AsValidationResults(this FluentValidation.Results.ValidationResult result)
        {
            // Only the message of each failure is kept; the property name and the other failure
            // details are dropped.
            return new ValidationResults(result.Errors.Select(e => e.AsValidationResult()));
        }

        public static ValidationResult AsValidationResult(this ValidationFailure failure)
        {
            return new ValidationResult(failure.ErrorMessage);
        }

        public static void AddCommandResult(this FluentValidation.Results.ValidationResult fluentValidationResult, CommandResult commandResult)
        {
            // Errors carried by a successful result, such as warnings, are not copied.
            if (!commandResult.IsSuccess)
            {
                foreach (var error in commandResult.ValidationResult.Errors)
                {
                    // The empty property name leaves each copied error unattached to any field.
                    fluentValidationResult.Errors.Add(new ValidationFailure("", error.ErrorMessage));
                }
            }
        }
    }
}
