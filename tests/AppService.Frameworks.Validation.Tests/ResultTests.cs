/*
 * Exercises CommandResult and CommandResult<T>: the Success and Failure factories, implicit
 * conversions, conversion between result types, merging, error text and the OnSuccess, OnFailure
 * and OnBoth chains. Success or failure is fixed by the factory used, not by the error list, so a
 * success may carry errors as warnings and a failure may carry none. The error code travels
 * through most conversions, and a null value or null result converts to a failure with code -1.
 * The assertions pin exact text formats, so a change to the error description wording breaks them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

#pragma warning disable CS0618 // Map and Convert<U> are marked obsolete but stay part of the surface.

namespace AppService.Frameworks.Validation.Tests
{
    public class ResultTests
    {
        /// <summary>
        /// Error text joins lines with the platform newline, so expected strings are built from NL.
        /// </summary>
        private static readonly string NL = Environment.NewLine;

        /// <summary>
        /// Gives the error messages in order, so they can be compared as an array.
        /// </summary>
        private static string[] Messages(CommandResult result)
        {
            return result.ValidationResult.Errors.Select(e => e.ErrorMessage).ToArray();
        }

        [Fact]
        public void Results_SuccessAndFailureOverloads()
        {
            Assert.True(CommandResult.Success().IsSuccess);
            Assert.True(CommandResult.Success(new ValidationResults()).IsSuccess);
            Assert.Equal(5, CommandResult.Success(5).Result);
            // The third argument is the error code, which a successful result can also carry.
            Assert.Equal(7, CommandResult.Success(5, null, 7).ErrorCode);

            var failure = CommandResult.Failure("broken", 3);
            Assert.True(failure.IsFailure);
            Assert.Equal(3, failure.ErrorCode);
            Assert.Equal(new[] { "broken" }, Messages(failure));

            // Given an existing list and a message, the message is appended after the list's
            // errors: "a" then "b".
            Assert.Equal(new[] { "a", "b" }, Messages(CommandResult.Failure(ValidationResults.CreateFromError("a"), "b")));
            Assert.Equal(4, CommandResult.Failure<int>("x", 4).ErrorCode);
            Assert.Equal(new[] { "a" }, Messages(CommandResult.Failure<int>(ValidationResults.CreateFromError("a"))));
            // A failure can still hold a value: Result is 9 while IsFailure is true.
            var withValue = CommandResult.Failure(9, null, "x", 2);
            Assert.Equal(9, withValue.Result);
            Assert.True(withValue.IsFailure);
        }

        [Fact]
        public void Success_WithWarnings_StaysSuccess()
        {
            // Errors on a success are kept as warnings and leave IsSuccess true.
            var result = CommandResult.Success(5, ValidationResults.CreateFromError("check the total"));

            Assert.True(result.IsSuccess);
            Assert.False(result.IsFailure);
            Assert.Equal(new[] { "check the total" }, Messages(result));
        }

        [Fact]
        public void Failure_BlankMessageAddsNoError_AndGivenListGetsTheMessage()
        {
            // A whitespace-only message adds no error, yet the result is still a failure.
            var blank = CommandResult.Failure("  ");
            Assert.True(blank.IsFailure);
            Assert.Empty(blank.ValidationResult.Errors);

            var list = new ValidationResults();
            // The message goes into the caller's own ValidationResults object, which the result
            // then uses.
            CommandResult.Failure<int>(list, "added");
            Assert.Equal("added", list.Errors.Single().ErrorMessage);
        }

        [Fact]
        public void ImplicitConversion_FromValue_NullGivesFailureWithCodeMinusOne()
        {
            CommandResult<string> value = "text";
            // A null value converts to a failure with code -1.
            CommandResult<string> none = (string)null;

            Assert.True(value.IsSuccess);
            Assert.Equal("text", value.Result);
            Assert.True(none.IsFailure);
            Assert.Equal(-1, none.ErrorCode);
        }

        [Fact]
        public void Converting_CarriesErrorsAndCodes()
        {
            Assert.Equal("v", CommandResult.Success().Convert("v").Result);
            // On a failure Convert drops the new value, leaving Result null, and keeps code 8.
            var failed = CommandResult.Failure("bad", 8).Convert("v");
            Assert.True(failed.IsFailure);
            Assert.Null(failed.Result);
            Assert.Equal(8, failed.ErrorCode);

            Assert.Equal("6", CommandResult.Success(6).Convert(i => i.ToString()).Result);
            var called = false;
            // The converter is never called on a failure; the flag proves it.
            var notConverted = CommandResult.Failure<int>("bad", 8).Convert(i => { called = true; return i.ToString(); });
            Assert.False(called);
            Assert.Equal(8, notConverted.ErrorCode);

            // On success ConvertIfFailure returns false with a null out value; on failure it
            // returns true and an out result of the new type with the same messages and code.
            Assert.False(CommandResult.Success(1).ConvertIfFailure<string>(out var none));
            Assert.Null(none);
            Assert.True(CommandResult.Failure<int>("bad", 8).ConvertIfFailure<string>(out var retyped));
            Assert.Equal(new[] { "bad" }, Messages(retyped));
            Assert.Equal(8, retyped.ErrorCode);

            Assert.False(CommandResult.Success(1).ConvertToDescriptionIfFailure(out var noText));
            Assert.Null(noText);
            Assert.True(CommandResult.Failure<int>("bad").ConvertToDescriptionIfFailure(out var text));
            // The heading names the result type with the short CLR name, Int32, and each message
            // follows numbered from 1.
            Assert.Equal("Errors in CommandResult<Int32>:" + NL + "1. bad", text);

            // Converting to CommandResult<object> boxes the value and keeps the failure state and
            // code.
            CommandResult<object> boxed = CommandResult.Failure(3, null, "bad", 8);
            Assert.True(boxed.IsFailure);
            Assert.Equal(3, boxed.Result);
            Assert.Equal(8, boxed.ErrorCode);
            // A null CommandResult<int> converts like a null value, to a failure with code -1.
            CommandResult<object> fromNull = (CommandResult<int>)null;
            Assert.Equal(-1, fromNull.ErrorCode);
        }

        [Fact]
        public void MapAndConvert_MapTheValueByMemberNames()
        {
            var order = new Order { Name = "Pens", Qty = 3 };

            // Map and Convert<U> both copy members by name, including the nested Customer, whose
            // "Ann" comes from Order's initializer.
            var mapped = CommandResult.Success(order).Map<OrderCopy>();
            var converted = CommandResult.Success(order).Convert<OrderCopy>();

            Assert.Equal("Pens", mapped.Result.Name);
            Assert.Equal(3, converted.Result.Qty);
            Assert.Equal("Ann", mapped.Result.Customer.Name);
            // A failed result maps to a failure with no value and the same code.
            var failed = CommandResult.Failure<Order>("bad", 8).Map<OrderCopy>();
            Assert.True(failed.IsFailure);
            Assert.Null(failed.Result);
            Assert.Equal(8, failed.ErrorCode);
        }

        [Fact]
        public void Merge_FailsOnAnyFailure_AndCollectsAllErrors()
        {
            // Merge fails if any input failed and collects every input's errors in input order,
            // warnings from successes included.
            var merged = CommandResult.Merge(
                CommandResult.Success(1, ValidationResults.CreateFromError("warning")),
                CommandResult.Failure<int>("error"));

            Assert.True(merged.IsFailure);
            Assert.Equal(new[] { "warning", "error" }, Messages(merged));
            // With no inputs the merge is a success.
            Assert.True(CommandResult.Merge<int>().IsSuccess);
        }

        [Fact]
        public void ErrorText_NumbersFromOne()
        {
            var result = CommandResult.Failure<int>(ValidationResults.CreateFromErrors("first", "second"));

            // GetValidationResultErrorMessages puts a space after each message and a newline only
            // between them, so the text ends in "second " with no trailing newline.
            Assert.Equal("Errors in CommandResult<Int32>:" + NL + "1. first" + NL + "2. second", result.GetErrorDescription());
            Assert.Equal("first " + NL + "second ", result.GetValidationResultErrorMessages());
            // A success gives empty strings, not a bare heading.
            Assert.Equal(string.Empty, CommandResult.Success().GetErrorDescription());
            Assert.Equal(string.Empty, CommandResult.Success().GetValidationResultErrorMessages());
        }

        [Fact]
        public void GetErrors_SkipsNullItemsAndNullSequences()
        {
            var results = new List<CommandResult> { CommandResult.Failure("a"), null, CommandResult.Failure<int>("b") };

            // GetErrors skips null entries and joins each result's own description, each numbered
            // from 1 again; a null sequence gives an empty string.
            Assert.Equal("Errors in CommandResult:" + NL + "1. a" + NL + "Errors in CommandResult<Int32>:" + NL + "1. b", results.GetErrors());
            Assert.Equal(string.Empty, ((IEnumerable<CommandResult>)null).GetErrors());
        }

        [Fact]
        public void Chaining_RunsOnTheRightBranch()
        {
            var success = CommandResult.Success(2, ValidationResults.CreateFromError("warning"));
            var failure = CommandResult.Failure<int>("bad", 8);
            var seen = new List<string>();

            // On a failure OnSuccess returns the same instance without calling the delegate.
            Assert.Same(failure, failure.OnSuccess(() => CommandResult.Success()));
            // On a success the delegate's result replaces the original, so only "next" remains and
            // the warning is gone.
            Assert.Equal(new[] { "next" }, Messages(success.OnSuccess(() => CommandResult.Failure("next"))));
            // The action overload returns a new success with no errors, again dropping the
            // warning.
            Assert.Empty(success.OnSuccess(() => seen.Add("action")).ValidationResult.Errors);
            Assert.True(success.OnSuccess(v => seen.Add("value " + v)).IsSuccess);
            Assert.Same(failure, failure.OnSuccess(v => seen.Add("never")));
            Assert.Equal("made", success.OnSuccess(() => "made").Result);
            // Chaining a value-producing delegate off a failure keeps the messages but not the
            // code, unlike Convert and ConvertIfFailure, which keep 8.
            var retyped = failure.OnSuccess(() => "never");
            Assert.Null(retyped.ErrorCode);
            Assert.Equal(new[] { "bad" }, Messages(retyped));
            Assert.Equal("inner", success.OnSuccess(() => CommandResult.Success("inner")).Result);
            Assert.True(failure.OnSuccess(() => CommandResult.Success("never")).IsFailure);
            Assert.Same(failure, failure.OnSuccess(v => CommandResult.Success()));
            Assert.True(success.OnSuccess(v => CommandResult.Failure("from " + v)).IsFailure);
            // The extra argument is handed to the delegate with the value: 2 + 3 gives 5.
            Assert.Equal(5, success.OnSuccess(3, (v, p) => v + p).Result);
            Assert.True(failure.OnSuccess(3, (v, p) => v + p).IsFailure);

            // OnFailure runs the action and returns the same instance; on a success the action is
            // skipped.
            Assert.Same(failure, failure.OnFailure(() => seen.Add("failure")));
            success.OnFailure(() => seen.Add("never"));
            // OnBoth runs on either branch: the action overload returns the same instance, the
            // function overload returns the function's value, here code 8.
            Assert.Same(success, success.OnBoth(r => seen.Add("both")));
            Assert.Equal(8, failure.OnBoth(r => r.ErrorCode));

            // The order of entries, with no "never", shows each delegate ran only on its own
            // branch.
            Assert.Equal(new[] { "action", "value 2", "failure", "both" }, seen);
        }
    }
}
