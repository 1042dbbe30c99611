/*
 * Checks that each field rule type's Config copies a settings object onto the rule, and that the
 * copy constructors take settings from a rule on another model. AssertFlags covers the three flags
 * every settings type shares, and each block then checks the type-specific values, including
 * defaults applied when a value is left unset. The integer, short and long settings objects are
 * each passed to both the plain and the nullable rule, so both kinds accept the same settings
 * type.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using AppService.Frameworks.Validation.ValidationRules;
using Xunit;

namespace AppService.Frameworks.Validation.Tests
{
    public class RuleConfigTests
    {
        /// <summary>
        /// Every settings object in these tests sets these three values.
        /// </summary>
        private static void AssertFlags(FieldRule<Order> rule)
        {
            Assert.True(rule.IsRequired);
            Assert.True(rule.IsGroupRequired);
            Assert.Equal("group", rule.ValidationGroup);
        }

        [Fact]
        public void Config_CopiesSettingsIntoEachRuleType()
        {
            var name = new StringFieldRule<Order>(o => o.Name);
            name.Config(new StringFieldRuleSettings { IsRequired = true, IsGroupRequired = true, ValidationGroup = "group", MinLength = 2, MaxLength = 4 });
            AssertFlags(name);
            Assert.Equal((2, 4), (name.MinLength, name.MaxLength));

            var qty = new IntegerFieldRule<Order>(o => o.Qty);
            var discount = new NullableIntegerFieldRule<Order>(o => o.Discount);
            var intSettings = new IntegerFieldRuleSettings { IsRequired = true, IsGroupRequired = true, ValidationGroup = "group", Minimum = 1, Maximum = 9 };
            qty.Config(intSettings);
            discount.Config(intSettings);
            AssertFlags(qty);
            AssertFlags(discount);
            Assert.Equal((1, 9), (qty.Minimum, qty.Maximum));
            Assert.Equal((1, 9), (discount.Minimum, discount.Maximum));

            var priority = new ShortFieldRule<Order>(o => o.Priority);
            var rank = new NullableShortFieldRule<Order>(o => o.Rank);
            var shortSettings = new ShortFieldRuleSettings { IsRequired = true, IsGroupRequired = true, ValidationGroup = "group", Minimum = 1, Maximum = 9 };
            priority.Config(shortSettings);
            rank.Config(shortSettings);
            AssertFlags(priority);
            AssertFlags(rank);
            Assert.Equal(((short)1, (short)9), (priority.Minimum, priority.Maximum));
            Assert.Equal((short)9, rank.Maximum);

            var total = new LongFieldRule<Order>(o => o.Total);
            var points = new NullableLongFieldRule<Order>(o => o.Points);
            var longSettings = new LongFieldRuleSettings { IsRequired = true, IsGroupRequired = true, ValidationGroup = "group", Minimum = 1, Maximum = 9 };
            total.Config(longSettings);
            points.Config(longSettings);
            AssertFlags(total);
            AssertFlags(points);
            Assert.Equal((1L, 9L), (total.Minimum, total.Maximum));
            Assert.Equal(9L, points.Maximum);

            var placed = new DateTimeFieldRule<Order>(o => o.Placed);
            var shipped = new NullableDateTimeFieldRule<Order>(o => o.Shipped);
            placed.Config(new DateTimeFieldRuleSettings { IsRequired = true, IsGroupRequired = true, ValidationGroup = "group" });
            shipped.Config(new DateTimeFieldRuleSettings { IsRequired = true, IsGroupRequired = true, ValidationGroup = "group", Maximum = new DateTime(2030, 1, 1) });
            AssertFlags(placed);
            AssertFlags(shipped);
            // With no bounds given, the DateTime rules fall back to the SqlDateTime range; a given
            // Maximum replaces only the upper end.
            Assert.Equal((SqlDateTime.MinValue.Value, SqlDateTime.MaxValue.Value), (placed.Minimum.Value, placed.Maximum.Value));
            Assert.Equal((SqlDateTime.MinValue.Value, new DateTime(2030, 1, 1)), (shipped.Minimum.Value, shipped.Maximum.Value));

            var boolSettings = new BoolFieldRuleSettings { IsRequired = true, IsGroupRequired = true, ValidationGroup = "group" };
            var paid = new BoolFieldRule<Order>(o => o.Paid);
            var gift = new NullableBoolFieldRule<Order>(o => o.Gift);
            paid.Config(boolSettings);
            gift.Config(boolSettings);
            AssertFlags(paid);
            AssertFlags(gift);

            var guidSettings = new GuidFieldRuleSettings { IsRequired = true, IsGroupRequired = true, ValidationGroup = "group" };
            var id = new GuidFieldRule<Order>(o => o.Id);
            var reference = new NullableGuidFieldRule<Order>(o => o.Ref);
            id.Config(guidSettings);
            reference.Config(guidSettings);
            AssertFlags(id);
            AssertFlags(reference);

            var colour = new EnumFieldRule<Order, Colour>(o => o.Colour);
            colour.Config(new EnumFieldRuleSettings { IsRequired = true, IsGroupRequired = true, ValidationGroup = "group" });
            AssertFlags(colour);

            // LineMetadata is built with no repositories, only so there is element metadata for
            // Config to replace.
            var lineMetadata = new LineMetadata(null, null);
            var lines = new EnumerableFieldRule<Order, List<Line>, Line>(o => o.Lines) { ElementMetadata = lineMetadata };
            // The settings leave ElementMetadata unset, and Config copies that unset value over
            // the one assigned above, so it ends up null.
            lines.Config(new EnumerableFieldRuleSettings<Line> { IsRequired = true, IsGroupRequired = true, ValidationGroup = "group", AllowsEmpty = true });
            AssertFlags(lines);
            Assert.True(lines.AllowsEmpty);
            Assert.Null(lines.ElementMetadata);

            var customer = new ObjectFieldRule<Order, Customer>(o => o.Customer);
            var customerMetadata = new CustomerMetadata(null, null);
            // Through the base type, as a settings loader calls it; on ObjectFieldRule itself C#
            // picks the flags-only overload.
            ((FieldRule<Order, Customer, ObjectFieldRuleSettings<Customer>>)customer).Config(new ObjectFieldRuleSettings<Customer> { IsRequired = true, IsGroupRequired = true, ValidationGroup = "group", ElementMetadata = customerMetadata });
            AssertFlags(customer);
            Assert.Same(customerMetadata, customer.ElementMetadata);
            // The flags-only settings keep ElementMetadata but replace every flag, so IsRequired
            // falls back to false instead of keeping the earlier true.
            customer.Config(new ObjectFieldRuleSettings { ValidationGroup = "other" });
            Assert.Same(customerMetadata, customer.ElementMetadata);
            Assert.False(customer.IsRequired);
        }

        [Fact]
        public void CopyConstructors_CopyFromAnotherRule_AndRejectNull()
        {
            var source = new IntegerFieldRule<Order>(o => o.Qty) { IsRequired = true, Minimum = 1, Maximum = 9, ValidationGroup = "group" };
            var lines = new EnumerableFieldRule<Order, List<Line>, Line>(o => o.Lines) { IsRequired = true, AllowsEmpty = true };

            // The copy constructors take only the source's settings; the new rule reads its own
            // model through the given expression.
            var copy = new IntegerFieldRule<OrderCopy>(c => c.Qty, source);
            var nullable = new NullableIntegerFieldRule<OrderCopy>(c => c.Quantity, source);
            var linesCopy = new EnumerableFieldRule<OrderCopy, List<Line>, Line>(c => c.Lines, lines);

            // IsRequired and both bounds are copied, but ValidationGroup is not and stays null.
            Assert.Equal((true, 1, 9, null), (copy.IsRequired, copy.Minimum, copy.Maximum, copy.ValidationGroup));
            // An int rule copied into a nullable int rule keeps IsRequired but leaves both bounds
            // null.
            Assert.Equal((true, null, null), (nullable.IsRequired, nullable.Minimum, nullable.Maximum));
            Assert.Equal((true, true), (linesCopy.IsRequired, linesCopy.AllowsEmpty));
            // The casts pick the copy-constructor overload; a null source rule, like a null
            // expression below, throws ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => new StringFieldRule<OrderCopy>(c => c.Name, (IStringFieldRule)null));
            Assert.Throws<ArgumentNullException>(() => new NullableBoolFieldRule<OrderCopy>(c => c.Gift, (IBoolFieldRule)null));
            Assert.Throws<ArgumentNullException>(() => new IntegerFieldRule<OrderCopy>(null));
        }
    }
}
