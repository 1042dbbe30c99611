/*
 * Checks the validators that DralanoValidatorFactory builds for model types. The tests cover
 * nested objects, list and ImmutableArray items, per-kind field rules, a condition gate, a
 * repository-driven required field, validators that are reused, and a copied model. Each test
 * flattens errors to "Property: message" strings so it can compare them by value and order.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace AppService.Frameworks.Validation.Tests
{
    public class ValidatorTests
    {
        /// <summary>
        /// Builds a fresh factory on each call, so repository settings from one test never reach
        /// another. A null repository falls back to an empty InMemoryRepository.
        /// </summary>
        private static string[] Validate<T>(T model, InMemoryRepository repository = null)
        {
            var factory = new DralanoValidatorFactory(repository ?? new InMemoryRepository());
            return factory.GetValidator<T>().Validate(model).Errors.Select(e => e.PropertyName + ": " + e.ErrorMessage).ToArray();
        }

        /// <summary>
        /// Baseline order that passes validation, as the assertions later in this file show. Its
        /// Lines list already holds one item, which is why an added line shows up at index 1.
        /// </summary>
        private static Order ValidOrder()
        {
            return new Order { Name = "Pens", Qty = 2, Paid = true, Gift = false };
        }

        [Fact]
        public async Task Validate_BuildsRulesFromMetadata()
        {
            var order = ValidOrder();
            order.Name = "";
            order.Qty = 11;
            order.Customer.Age = 200;
            order.Lines.Add(new Line { Qty = 0 });
            // ImmutableArray items are checked like list items and reported as Extras[0].
            order.Extras = ImmutableArray.Create(new Line { Qty = 0 });

            var errors = Validate(order);
            // The async path must report exactly the same errors, in the same order, as the sync
            // path.
            var asyncErrors = (await new DralanoValidatorFactory(new InMemoryRepository()).GetValidator<Order>().ValidateAsync(order)).Errors;

            Assert.Empty(Validate(ValidOrder()));
            Assert.Equal(new[]
            {
                "Name: 'Name' must not be empty.",
                "Qty: 'Qty' must be less than or equal to '10'.",
                "Customer.Age: 'Age' must be less than or equal to '120'.",
                "Lines[1].Qty: 'Qty' must be greater than or equal to '1'.",
                "Extras[0].Qty: 'Qty' must be greater than or equal to '1'.",
            }, errors);
            Assert.Equal(errors, asyncErrors.Select(e => e.PropertyName + ": " + e.ErrorMessage));
        }

        [Fact]
        public void Validate_FieldRulesOfEachKind()
        {
            var order = ValidOrder();
            order.Name = "Pencils";
            // Each assignment here breaks one rule kind, so the expected list holds one property
            // per field, in rule order.
            order.Priority = 6;
            order.Total = -1;
            order.Placed = default(DateTime);
            order.Shipped = new DateTime(2031, 1, 1);
            order.Gift = null;
            // A null Customer is reported as an error itself, and its nested rules are not run.
            order.Customer = null;
            order.Lines = new List<Line>();

            // Keeps only the property path, the part before the first colon.
            var fields = Validate(order).Select(e => e.Split(':')[0]);

            Assert.Equal(new[] { "Name", "Priority", "Total", "Placed", "Shipped", "Gift", "Customer", "Lines" }, fields);
        }

        [Fact]
        public void Validate_ConditionFuncGatesTheRule()
        {
            var order = ValidOrder();
            // Paid=false turns the rules off, so the out-of-range values below cause no errors.
            order.Paid = false;
            order.Qty = 50;
            order.Customer.Age = 200;
            order.Lines[0].Qty = 0;

            Assert.Empty(Validate(order));
        }

        [Fact]
        public void Validate_DynamicRequiredFieldComesFromTheRepository()
        {
            Assert.Empty(Validate(ValidOrder()));
            // With DiscountRequired set, the repository adds a required rule for Discount that the
            // baseline order does not satisfy.
            Assert.Equal(new[] { "Discount: 'Discount' must not be empty." }, Validate(ValidOrder(), new InMemoryRepository { DiscountRequired = true }));
        }

        [Fact]
        public void Validate_BuildsRulesOnce_AndWithoutMetadataChecksNothing()
        {
            var validator = new DralanoValidatorFactory(new InMemoryRepository()).GetValidator<Order>();
            var order = ValidOrder();
            order.Name = null;

            var first = validator.Validate(order).Errors.Count;

            // Reusing the validator gives the same error count, so the rules are not added a
            // second time.
            Assert.Equal(first, validator.Validate(order).Errors.Count);
            // Uri has no rule metadata, so nothing is checked and there are no errors.
            Assert.Empty(Validate(new Uri("http://localhost/")));
        }

        [Fact]
        public void Validate_ClonedMetadataChecksTheCopy()
        {
            var copy = new OrderCopy { Name = "Pencils", Qty = 0, Placed = new DateTime(2020, 1, 1), Gift = true, Customer = null, Lines = new List<Line> { new Line() } };

            // Distinct merges repeated failures on the same property. Placed and Gift pass, and
            // the default Line fails on Qty.
            Assert.Equal(new[] { "Name", "Qty", "Customer", "Lines[0].Qty" }, Validate(copy).Select(e => e.Split(':')[0]).Distinct());
        }
    }
}
