/*
 * Checks how ValidationResults are built and when they count as valid, and how a FluentValidation
 * result converts to ValidationResults and takes in CommandResult errors.
 */
using System.Linq;
using FluentValidation.Results;
using Xunit;

namespace AppService.Frameworks.Validation.Tests
{
    public class ValidationResultTests
    {
        [Fact]
        public void ValidationResults_CreateAndIsValid()
        {
            Assert.True(new ValidationResults().IsValid);
            Assert.Equal("one", ValidationResults.CreateFromError("one").Errors.Single().ToString());
            var many = ValidationResults.CreateFromErrors("one", "two");
            Assert.False(many.IsValid);
            Assert.Equal(new[] { "one", "two" }, many.Errors.Select(e => e.ErrorMessage));
            // A null error list gives an empty, valid result rather than throwing.
            Assert.True(ValidationResults.CreateFromErrors(null).IsValid);
            // Null entries passed to the constructor are dropped, so only the one real result is
            // kept.
            Assert.Single(new ValidationResults(new[] { null, new ValidationResult("kept") }).Errors);
        }

        [Fact]
        public void FluentValidationBridge_AsValidationResultsAndAddCommandResult()
        {
            var fluent = new FluentValidation.Results.ValidationResult(new[] { new ValidationFailure("Name", "Name is missing") });

            Assert.Equal("Name is missing", fluent.AsValidationResults().Errors.Single().ErrorMessage);

            fluent.AddCommandResult(CommandResult.Failure("from command"));
            // A successful command result carries only a warning, and the assertion below shows it
            // adds no error.
            fluent.AddCommandResult(CommandResult.Success(1, ValidationResults.CreateFromError("only a warning")));
            Assert.Equal(new[] { "Name is missing", "from command" }, fluent.Errors.Select(e => e.ErrorMessage));
            // Errors that come from a command result have an empty property name.
            Assert.Equal("", fluent.Errors.Last().PropertyName);
        }
    }
}
