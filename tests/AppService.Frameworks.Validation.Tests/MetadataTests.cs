/*
 * Checks how ModelMetadata builds and holds field rules, using the models and metadata classes
 * from TestModels. The tests read Fields and FindRuleByProperty to confirm which rule kind each
 * property type gets, that constant rules are loaded once per metadata type and shared while
 * dynamic rules are built per instance from the required-fields repository, that ResetFields
 * forces a reload, and that OrderCopyMetadata clones rules from Order's metadata. Because
 * OrderMetadata.ConstantLoads is a static counter compared before and after, these tests depend on
 * the assembly running tests one at a time.
 */
using System;
using System.Linq;
using AppService.Frameworks.Validation.ModelMetadata;
using AppService.Frameworks.Validation.Repositories;
using AppService.Frameworks.Validation.ValidationRules;
using Xunit;

namespace AppService.Frameworks.Validation.Tests
{
    public class MetadataTests
    {
        /// <summary>
        /// Exposes the protected Clone methods for their error paths.
        /// </summary>
        private class ProbeCopyMetadata : ModelMetadata<OrderCopy, Order>
        {
            /// <summary>
            /// Order's metadata is passed as the source the protected Clone methods read from.
            /// </summary>
            public ProbeCopyMetadata(InMemoryRepository repository)
                : base(repository, new Lazy<IModelMetadataRepository>(() => repository), repository.GetModelMetadata<Order>())
            { }

            protected override void LoadConstantFields()
            { }

            /// <summary>
            /// Order's metadata has no rule for the nested Customer.Age path, since
            /// FindRuleByProperty gives null for nested paths, so the test expects null rather than
            /// an exception.
            /// </summary>
            public IFieldRule CloneMissing() => CloneRule(c => c.Qty, o => o.Customer.Age);

            /// <summary>
            /// Pairs the int? Quantity target with Order's short Priority rule, a rule of another
            /// kind.
            /// </summary>
            public IFieldRule CloneWrongKind() => CloneNullableRule(c => c.Quantity, o => o.Priority);

            /// <summary>
            /// CloneStructRule is the enum clone, as OrderCopyMetadata uses for Colour; Qty is an
            /// int, which the test expects to be rejected.
            /// </summary>
            public IFieldRule CloneNonEnum() => CloneStructRule(c => c.Qty, o => o.Qty);
        }

        [Fact]
        public void Metadata_DeclaresRulesForEveryFieldType()
        {
            // Each GetModelMetadata call returns a new OrderMetadata.
            var metadata = new InMemoryRepository().GetModelMetadata<Order>();

            // The expected order is the order of the AddRule calls in LoadConstantFields, with
            // Discount from LoadDynamicFields last, so dynamic rules follow constant ones.
            Assert.Equal(
                "Name Qty Priority Total Placed Shipped Paid Gift Id Ref Colour Rank Points Customer Lines Extras Discount",
                string.Join(" ", metadata.Fields.Select(f => f.FieldName)));
            // Each rule's class name is cut at "FieldRule" to leave its kind: both List<Line> and
            // ImmutableArray<Line> give Enumerable, and the int? Discount gives NullableInteger.
            Assert.Equal(
                "String Integer Short Long DateTime NullableDateTime Bool NullableBool Guid NullableGuid Enum NullableShort NullableLong Object Enumerable Enumerable NullableInteger",
                string.Join(" ", metadata.Fields.Select(f => f.GetType().Name.Split("FieldRule")[0])));
            Assert.Equal(10, ((IntegerFieldRule<Order>)metadata.FindRuleByProperty(o => o.Qty)).Maximum);
            Assert.Null(metadata.FindRuleByProperty(o => o.Customer.Name));
            // OrderMetadata never names LineMetadata, so this shows the element metadata is
            // fetched from the repository by element type.
            Assert.IsType<LineMetadata>(((IEnumerableFieldRule)metadata.FindRuleByProperty(o => o.Lines)).ElementMetadata);
        }

        [Fact]
        public void ConstantFields_BuiltOncePerType_DynamicFieldsPerInstance()
        {
            ((OrderMetadata)new InMemoryRepository().GetModelMetadata<Order>()).ResetFields();
            var loads = OrderMetadata.ConstantLoads;

            var required = new InMemoryRepository { DiscountRequired = true }.GetModelMetadata<Order>();
            var optional = new InMemoryRepository().GetModelMetadata<Order>();
            var noLookup = new InMemoryRepository { CanLookupRequiredFields = false }.GetModelMetadata<Order>();

            // The very same rule object across three metadata instances, with the counter up by
            // only one, shows constant rules are built once per type and shared.
            Assert.Same(required.Fields.First(), optional.Fields.First());
            Assert.Equal(loads + 1, OrderMetadata.ConstantLoads);
            // Discount is added per instance, taking IsRequired from each repository; with
            // CanLookupRequiredFields false it is never added at all.
            Assert.True(required.FindRuleByProperty(o => o.Discount).IsRequired);
            Assert.False(optional.FindRuleByProperty(o => o.Discount).IsRequired);
            Assert.Null(noLookup.FindRuleByProperty(o => o.Discount));
        }

        [Fact]
        public void ResetFields_ReloadsOnTheNextRead()
        {
            var metadata = (OrderMetadata)new InMemoryRepository().GetModelMetadata<Order>();
            var count = metadata.Fields.Count();
            var loads = OrderMetadata.ConstantLoads;

            // The count stays the same but the counter rises by one, so the read after ResetFields
            // rebuilt the rules instead of reusing them.
            metadata.ResetFields();

            Assert.Equal(count, metadata.Fields.Count());
            Assert.Equal(loads + 1, OrderMetadata.ConstantLoads);
        }

        [Fact]
        public void CloneMetadata_CopiesRulesFromTheOtherModel()
        {
            // OrderCopyMetadata reaches Order's metadata through the lazy repository in its
            // constructor and clones from it.
            var copy = new InMemoryRepository().GetModelMetadata<OrderCopy>();

            // The order follows the Clone calls, and each nullable clone takes the nullable kind
            // of its target even when the source is plain, as Points from Total becomes
            // NullableLong.
            Assert.Equal(
                "String Integer Short Long DateTime Bool Guid Enum NullableInteger NullableShort NullableLong NullableDateTime NullableBool NullableGuid Object Enumerable",
                string.Join(" ", copy.Fields.Select(f => f.GetType().Name.Split("FieldRule")[0])));
            // Settings travel with the clone: Name keeps the required flag and the MaxLength of 5
            // set in OrderMetadata.
            var name = (StringFieldRule<OrderCopy>)copy.FindRuleByProperty(c => c.Name);
            Assert.True(name.IsRequired);
            Assert.Equal(5, name.MaxLength);
            Assert.Equal(1, ((IntegerFieldRule<OrderCopy>)copy.FindRuleByProperty(c => c.Qty)).Minimum);
            Assert.Equal((short)5, ((ShortFieldRule<OrderCopy>)copy.FindRuleByProperty(c => c.Priority)).Maximum);
            Assert.True(copy.FindRuleByProperty(c => c.Colour).IsRequired);
            Assert.Equal(new DateTime(2030, 1, 1), ((NullableDateTimeFieldRule<OrderCopy>)copy.FindRuleByProperty(c => c.Shipped)).Maximum);
            Assert.True(copy.FindRuleByProperty(c => c.Gift).IsRequired);
            // Object and collection clones keep the element metadata of their source rules.
            Assert.IsType<CustomerMetadata>(((IObjectFieldRule)copy.FindRuleByProperty(c => c.Customer)).ElementMetadata);
            Assert.IsType<LineMetadata>(((IEnumerableFieldRule)copy.FindRuleByProperty(c => c.Lines)).ElementMetadata);
        }

        [Fact]
        public void Clone_MissingRuleGivesNull_WrongKindThrows()
        {
            var probe = new ProbeCopyMetadata(new InMemoryRepository());

            Assert.Null(probe.CloneMissing());
            Assert.Throws<ArgumentNullException>(() => probe.CloneWrongKind());
            Assert.Throws<ArgumentException>(() => probe.CloneNonEnum());
        }
    }
}
