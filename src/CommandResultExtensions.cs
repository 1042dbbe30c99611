using System;

namespace AppService.Frameworks.Validation
{
    /// <summary>
    /// Provides chainable extension methods for <see cref="CommandResult"/>
    /// </summary>
    public static class CommandResultExtensions
    {
        /// <summary>
        /// On success the func's result replaces the original one; on failure the func is not
        /// called.
        /// </summary>
        public static CommandResult OnSuccess(this CommandResult result, Func<CommandResult> func)
        {
            return !result.IsFailure ? func() : result;
        }

        /// <summary>
        /// If the <see cref="CommandResult"/> is a success, calls <paramref name="action"/> and returns a new success <see cref="CommandResult"/>; otherwise returns the original
        /// <see cref="CommandResult" />.
        /// </summary>
        /// <param name="result">Original <see cref="CommandResult"/></param>
        /// <param name="action">The action to invoke</param>
        public static CommandResult OnSuccess(this CommandResult result, Action action)
        {
            if (result.IsFailure)
            {
                return result;
            }

            action();
            // Warnings on the original success are dropped; the returned success is always new and
            // empty.
            return CommandResult.Success();
        }

        /// <summary>
        /// If the <see cref="CommandResult"/> is a success, calls <paramref name="action"/> and returns a new success <see cref="CommandResult"/>; otherwise returns the original
        /// <see cref="CommandResult" />.
        /// </summary>
        /// <typeparam name="T">The type of value operated on by this <see cref="CommandResult"/></typeparam>
        /// <param name="result">Original <see cref="CommandResult"/></param>
        /// <param name="action">The action to invoke</param>
        public static CommandResult OnSuccess<T>(this CommandResult<T> result, Action<T> action)
        {
            if (result.IsFailure)
            {
                return result;
            }

            action(result.Result);
            // The value and any validation entries of the original are not passed on.
            return CommandResult.Success();
        }

        /// <summary>
        /// If the <see cref="CommandResult"/> is a success, calls <paramref name="func"/> and maps the value to a <see cref="CommandResult{T}"/>; otherwise returns <see cref="CommandResult{T}" /> from the original <see cref="CommandResult"/>.
        /// </summary>
        /// <typeparam name="T">Return type of the <paramref name="func"/></typeparam>
        /// <param name="result">The original <see cref="CommandResult"/></param>
        /// <param name="func">Func to invoke on a success result</param>
        public static CommandResult<T> OnSuccess<T>(this CommandResult result, Func<T> func)
        {
            // On failure the error code is not carried over, only the validation list, which the
            // new result shares.
            return result.IsFailure ? CommandResult.Failure<T>(result.ValidationResult) : CommandResult.Success(func());
        }

        /// <summary>
        /// If the <see cref="CommandResult"/> is a success, calls <paramref name="func"/> and returns the <see cref="CommandResult{T}"/> that's returned.
        /// </summary>
        /// <typeparam name="T">The type of the <see cref="CommandResult"/> whose value will be passed to <paramref name="func"/>.</typeparam>
        /// <param name="result">The original <see cref="CommandResult"/></param>
        /// <param name="func">Func to invoke on a success result</param>
        /// <returns>The result of <paramref name="func"/> if <paramref name="result"/> is successful, otherwise the original result cast to the new type.</returns>
        public static CommandResult<T> OnSuccess<T>(this CommandResult result, Func<CommandResult<T>> func)
        {
            // Like the overload above, a failure loses its error code when retyped to T.
            return result.IsFailure ? CommandResult.Failure<T>(result.ValidationResult) : func();
        }

        /// <summary>
        /// If the <see cref="CommandResult"/> is a success, calls <paramref name="func"/> and returns <paramref name="func"/>;
        /// otherwise returns the <see cref="CommandResult"/>
        /// with validation errors.
        /// </summary>
        /// <typeparam name="T">The type of <paramref name="result"/></typeparam>
        /// <param name="result">The original <see cref="CommandResult"/></param>
        /// <param name="func">Func to be invoked on a success result</param>
        /// <returns>The result of <paramref name="func"/> if original <see cref="CommandResult"/> is successful or the errors of the original if it isn't</returns>
        public static CommandResult OnSuccess<T>(this CommandResult<T> result, Func<T, CommandResult> func)
        {
            // A failure is returned as-is, so a caller can still cast it back to CommandResult<T>.
            return result.IsFailure ? result : func(result.Result);
        }

        /// <summary>
        /// If the <see cref="CommandResult"/> is a success, calls <paramref name="func"/> and one of more additional parameters and returns <paramref name="func"/>;
        /// otherwise returns the <see cref="CommandResult"/>
        /// with validation errors.
        /// </summary>
        /// <typeparam name="T">The type of <paramref name="result"/></typeparam>
        /// <param name="result">The original <see cref="CommandResult"/></param>
        /// <param name="param">One or more parameters</param>
        /// <param name="func">Func to be invoked on a success result</param>
        /// <returns>The result of <paramref name="func"/> if original <see cref="CommandResult"/> is successful or the errors of the original if it isn't</returns>
        public static CommandResult<T> OnSuccess<T2, T3, T>(this CommandResult<T2> result, T3 param, Func<T2, T3, T> func)
        {
            // The extra parameter goes to func with the value; on failure the error code is
            // dropped.
            return result.IsFailure ? CommandResult.Failure<T>(result.ValidationResult) : func(result.Result, param);
        }

        /// <summary>
        /// If the <see cref="CommandResult"/> is a failure, invokes <paramref name="action"/>; returns
        /// original <see cref="CommandResult"/>.
        /// </summary>
        /// <param name="result">The original <see cref="CommandResult"/></param>
        /// <param name="action">The action to intvoke on a failure result</param>
        /// <returns>The original <see cref="CommandResult"/></returns>
        public static CommandResult OnFailure(this CommandResult result, Action action)
        {
            // The action runs only for failures; the result is returned either way so calls can
            // chain.
            if (result.IsFailure)
            {
                action();
            }

            return result;
        }

        /// <summary>
        /// Invokes <paramref name="action"/> on the <see cref="CommandResult"/> both successes and failures are passed through.
        /// </summary>
        /// <param name="result">Original <see cref="CommandResult"/></param>
        /// <param name="action">Action to invoke</param>
        /// <returns>The original <see cref="CommandResult"/></returns>
        public static CommandResult OnBoth(this CommandResult result, Action<CommandResult> action)
        {
            action(result);
            return result;
        }

        /// <summary>
        /// Invokes <paramref name="func"/> on the <see cref="CommandResult"/> both successes and failures are passed through.
        /// </summary>
        /// <typeparam name="T">The type to return from <paramref name="func"/></typeparam>
        /// <param name="result">Original <see cref="CommandResult"/></param>
        /// <param name="func">Function to invoke</param>
        /// <returns>Transforms to a type of <typeparamref name="T"/></returns>
        public static T OnBoth<T>(this CommandResult result, Func<CommandResult, T> func)
        {
            return func(result);
        }

    }
}
