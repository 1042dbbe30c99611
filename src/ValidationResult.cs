/*
 * Wraps one error message that cannot change after construction; ToString returns the message
 * itself.
 */
namespace AppService.Frameworks.Validation
{
    public class ValidationResult
    {
        public ValidationResult(string error)
        {
            ErrorMessage = error;
        }

        public string ErrorMessage { get; private set; }
        public override string ToString()
        {
            return ErrorMessage;
        }
    }
}
