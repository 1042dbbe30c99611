using AppService.Frameworks.Core.Extensions;
using cyviRix.Framework.Extensions;
using System;
using System.Linq;

namespace AppService.Frameworks.Validation
{
    /// <summary>
    /// Result for a command without returning a value (command only)
    /// </summary>
    public class CommandResult
    {
        private bool _isSuccess;

        /// <summary>
        /// Creates a new command result
        /// </summary>
        /// <param name="success">Specifies whether or not the command encountered an error or was handled successfully</param>
        public CommandResult(bool success, ValidationResults validationResult, int? errorCode = null)
        {
            IsSuccess = success;
            // Never null afterwards, so members can read ValidationResult.Errors without a null
            // check.
            ValidationResult = validationResult ?? new ValidationResults();
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Specifies an error that doesn't involve validation
        /// </summary>
        public ValidationResults ValidationResult { get; protected set; }

        /// <summary>
        /// Returns true if the request was process successfully
        /// </summary>
        public bool IsSuccess
        {
            // A success may carry warnings in its validation list and stays a success.
            get => _isSuccess;
            protected set => _isSuccess = value;
        }

        /// <summary>
        /// False if the request processed successfully
        /// </summary>
        public bool IsFailure => !IsSuccess;

        /// <summary>
        /// Specifies an ErrorCode for an unsuccessful result.
        /// </summary>
        public int? ErrorCode { get; private set; }

        /// <summary>
        /// Converts a non-result to a result containing a value
        /// If result is successful, value can be provided. If result is unsuccessful, value is ignored.
        /// We return the error code and validation results that the non-result contains
        /// </summary>
        public CommandResult<T> Convert<T>(T value = default)
        {
            // On failure the value is dropped and the result holds default(T).
            return IsSuccess ? Success(value, ValidationResult, ErrorCode) : Failure<T>(ValidationResult, errorCode: ErrorCode);
        }

        /// <summary>
        /// Returns a successful, non-validation-based non-result
        /// </summary>
        public static CommandResult Success()
        {
            return new CommandResult(true, null, null);
        }

        /// <summary>
        /// Returns a successful validation-based non-result
        /// </summary>
        public static CommandResult Success(ValidationResults result)
        {
            return new CommandResult(true, result, null);
        }

        /// <summary>
        /// Returns a non-validation-based failure result
        /// </summary>
        public static CommandResult Failure(ValidationResults result, string message)
        {
            // A null list is replaced, so the message is never lost; a list passed in is changed
            // in place by adding the message.
            result = result ?? new ValidationResults();

            // Empty or whitespace messages add no error. The result still fails because success is
            // false.
            if (!string.IsNullOrWhiteSpace(message))
            {
                result.Errors.Add(new ValidationResult(message));
            }

            return new CommandResult(false, result, null);
        }

        /// <summary>
        /// Returns a successful non-validation-based result with the specified result
        /// </summary>
        public static CommandResult<T> Success<T>(T result)
        {
            return new CommandResult<T>(true, null, result, null);
        }

        /// <summary>
        /// Returns a successful validation-based result with the specified result. Specified ValidationResult
        /// can be used to indicate warnings, etc.
        /// </summary>
        public static CommandResult<T> Success<T>(T result, ValidationResults validationResult)
        {
            return new CommandResult<T>(true, validationResult, result, null);
        }

        /// <summary>
        /// Returns a non-validation-based failure result
        /// </summary>
        public static CommandResult<T> Failure<T>(ValidationResults validationResult, string message = "", int? errorCode = null)
        {
            return Failure<T>(default, validationResult, message, errorCode);
        }

        /// <summary>
        /// Returns a validation-based failure result
        /// </summary>
        public static CommandResult<T> Failure<T>(string message = "", int? errorCode = null)
        {
            return Failure<T>(default, null, message, errorCode);
        }

        /// <summary>
        /// Returns a validation-based failure result
        /// </summary>
        public static CommandResult Failure(string message = "", int? errorCode = null)
        {
            // Failure(null, message) always returns a new CommandResult, so setting ErrorCode here
            // touches no shared instance.
            var result = Failure(null, message);
            result.ErrorCode = errorCode;
            return result;
        }

        /// <summary>
        /// Returns a validation-based failure result that also contains a result
        /// </summary>
        public static CommandResult<T> Failure<T>(T result, ValidationResults validationResult, string message = "", int? errorCode = null)
        {
            // As in the non-generic overload, a list passed in gets the message added to it, so
            // the caller sees the change too.
            validationResult = validationResult ?? new ValidationResults();

            if (!string.IsNullOrWhiteSpace(message))
            {
                validationResult.Errors.Add(new ValidationResult(message));
            }

            return new CommandResult<T>(false, validationResult, result, errorCode);
        }

        /// <summary>
        /// Returns a successful result with the specified result
        /// </summary>
        public static CommandResult<T> Success<T>(T result, ValidationResults validationResult, int? errorCode)
        {
            return new CommandResult<T>(true, validationResult, result, errorCode);
        }

        /// <summary>
        /// Merges multiple CommandResults together
        /// </summary>
        public static CommandResult<T> Merge<T>(params CommandResult<T>[] results)
        {
            // With no results passed in, the merge is a success with no errors.
            var isSuccess = true;
            var combinedValidationResult = new ValidationResults();

            foreach (var result in results)
            {
                // Any failure makes the whole merge fail, but the other results still add their
                // errors. Error codes and values are not carried over.
                isSuccess = isSuccess && result.IsSuccess;

                foreach (var error in result.ValidationResult.Errors)
                {
                    combinedValidationResult.Errors.Add(error);
                }
            }

            return new CommandResult<T>(isSuccess, combinedValidationResult);
        }

        /// <summary>
        /// Retrieves a string of the errors. Error messages are separated by a new line
        /// </summary>
        public string GetErrorDescription()
        {
            if (ValidationResult == null || !ValidationResult.Errors.Any())
            {
                return string.Empty;
            }

            // Numbering starts at 1, so two errors read "1. first" and "2. second".
            var results = string.Join(Environment.NewLine, ValidationResult.Errors.Select((y, i) => (i + 1) + ". " + y.ErrorMessage));

            return string.Format("Errors in {0}:{1}{2}", GetType().CSharpName(), Environment.NewLine, results);
        }

        /// <summary>
        /// Retrieves a string of the errors. Error messages are separated by a new line
        /// </summary>
        public string GetValidationResultErrorMessages()
        {
            if (ValidationResult == null || !ValidationResult.Errors.Any())
            {
                return string.Empty;
            }

            // Each message gets a trailing space before the newline join.
            return string.Join(Environment.NewLine, ValidationResult.Errors.Select(y => y.ErrorMessage + " "));
        }
    }

    /// <summary>
    /// Result for a command with a strongly typed value
    /// </summary>
    /// <typeparam name="T">The type of the result to be returned</typeparam>
    public class CommandResult<T> : CommandResult
    {
        /// <summary>
        /// Creates a new <see cref="CommandResult{T}"/>
        /// </summary>
        /// <param name="success">Specifies whether or not the command encountered an error or was handled successfully</param>
        /// <param name="validationResult">Returns the validation results</param>
        /// <param name="result">An optional query result</param>
        public CommandResult(bool success, ValidationResults validationResult, T result, int? errorCode) : base(success, validationResult, errorCode)
        {
            Result = result;
        }

        /// <summary>
        /// Creates a new <see cref="CommandResult{T}"/>
        /// </summary>
        /// <param name="success">Specifies whether or not the command encountered an error or was handled successfully</param>
        /// <param name="validationResult">Returns the validation results</param>
        public CommandResult(bool success, ValidationResults validationResult) : base(success, validationResult)
        {
        }

        /// <summary>
        /// Creates a new <see cref="CommandResult{T}"/>
        /// </summary>
        /// <param name="success">Specifies whether or not the command encountered an error or was handled successfully</param>
        /// <param name="validationResult">Returns the validation results</param>
        /// <param name="errorCode">An error code indicating what went wrong</param>
        public CommandResult(bool success, ValidationResults validationResult, int errorCode) : base(success, validationResult, errorCode)
        {
        }

        /// <summary>
        /// Attempts to convert a successful result using the specified mapping function
        /// </summary>
        public CommandResult<U> Convert<U>(Func<T, U> successConverter)
        {
            // On success the converter runs and the validation list and error code are carried
            // over; on failure it never runs.
            return IsSuccess ? Success(successConverter(Result), ValidationResult, ErrorCode) : Failure<U>(ValidationResult, errorCode: ErrorCode);
        }

        /// <summary>
        /// Gets the query result data
        /// </summary>
        public T Result { get; protected set; }

        /// <summary>
        /// Attempts to convert a CommandResult of one type into another
        /// </summary>
        /// <typeparam name="U">The type we want to change from the CommandResult to</typeparam>
        [Obsolete(
            "TLDR: Use IAutoTypeMapper instead.\r\n\r\nITypeMapper and its accompanying extension methods Map and MapType are obsolete. They rely on the static IContainer exposed through the DependencyService class. Getting dependencies from a static container defeats the purpose of dependency injection (for more information, google service locator anti-pattern).\r\n\r\nAll new code should inject an IAutoTypeMapper<TSource,TTarget> to do mapping. If an ITypeMapper<TSource, TTarget> already exists, ideally it should be converted to an IAutoTypeMapper.")]
        public CommandResult<U> Convert<U>()
        {
            if (IsSuccess)
            {
                return Success(Result.Map<U>(), ValidationResult, ErrorCode);
            }

            return Failure<U>(ValidationResult, errorCode: ErrorCode);
        }


        /// <summary>
        /// Try-pattern: returns true with the failure retyped to U, or false with null when
        /// successful.
        /// </summary>
        public bool ConvertIfFailure<U>(out CommandResult<U> convertedResult)
        {
            if (IsSuccess)
            {
                convertedResult = null;
                return false;
            }

            convertedResult = Failure<U>(ValidationResult, errorCode: ErrorCode);
            return true;
        }

        /// <summary>
        /// Returns true with the error text only on failure; on success the description is null.
        /// </summary>
        public bool ConvertToDescriptionIfFailure(out string description)
        {
            if (IsSuccess)
            {
                description = null;
                return false;
            }

            description = GetErrorDescription();
            return true;
        }

        /// <summary>
        /// Maps the successful result to a different type using the AutoMapper.
        /// If the result failed, returns a failure with no result.
        /// </summary>
        /// <typeparam name="TResult">Type to which we want to convert</typeparam>
        /// <returns>New result with mapped result or fail it this failed</returns>
        [Obsolete(
            "TLDR: Use IAutoTypeMapper instead.\r\n\r\nITypeMapper and its accompanying extension methods Map and MapType are obsolete. They rely on the static IContainer exposed through the DependencyService class. Getting dependencies from a static container defeats the purpose of dependency injection (for more information, google service locator anti-pattern).\r\n\r\nAll new code should inject an IAutoTypeMapper<TSource,TTarget> to do mapping. If an ITypeMapper<TSource, TTarget> already exists, ideally it should be converted to an IAutoTypeMapper.")]
        public CommandResult<TResult> Map<TResult>()
        {
            if (IsSuccess)
            {
                return Success(Result.Map<TResult>(), ValidationResult, ErrorCode);
            }
            return Failure<TResult>(ValidationResult, errorCode: ErrorCode);
        }

        public static implicit operator CommandResult<T>(T t)
        {
            // A null value becomes a failure with error code -1, never a success holding null.
            if (t == null)
            {
                return Failure<T>("Failure due to null value.", -1);
            }

            return Success(t);
        }

        public static implicit operator CommandResult<object>(CommandResult<T> commandResult)
        {
            // Copies success, errors, value and error code; a null result becomes a failure with
            // error code -1.
            if (commandResult == null)
            {
                return Failure<object>("Failure due to null value.", -1);
            }

            // The new result shares the same ValidationResults instance as the source.
            return new CommandResult<object>(commandResult.IsSuccess, commandResult.ValidationResult, commandResult.Result, commandResult.ErrorCode);
        }
    }
}
