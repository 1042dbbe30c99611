/*
 * Models, metadata, repository and validator factory shared by the metadata, result and rule
 * tests. Order has a property of each supported kind, so its metadata builds every rule type;
 * OrderCopy mirrors it, partly with nullable types, so OrderCopyMetadata can clone rules across
 * models. InMemoryRepository serves both repository interfaces, builds a new metadata object per
 * request and answers the one dynamic lookup from DiscountRequired. Tests in the assembly run one
 * at a time because OrderMetadata.ConstantLoads is static state several tests compare.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using AppService.Frameworks.Validation.ModelMetadata;
using AppService.Frameworks.Validation.Repositories;
using AppService.Frameworks.Validation.Validators;
using FluentValidation;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AppService.Frameworks.Validation.Tests
{
    public enum Colour { Red, Blue }

    public class Customer
    {
        public string Name { get; set; }
        public int Age { get; set; }
    }

    public class Line
    {
        public int Qty { get; set; }
    }

    public class Order
    {
        public string Name { get; set; }
        public int Qty { get; set; }
        public short Priority { get; set; }
        public long Total { get; set; }
        /// <summary>
        /// Initial values give each new Order a Placed value, a Customer and one Line; the mapping
        /// test reads Customer.Name back.
        /// </summary>
        public DateTime Placed { get; set; } = new DateTime(2020, 1, 1);
        public DateTime? Shipped { get; set; }
        public bool Paid { get; set; }
        public bool? Gift { get; set; }
        public Guid Id { get; set; }
        public Guid? Ref { get; set; }
        public Colour Colour { get; set; }
        public int? Discount { get; set; }
        public short? Rank { get; set; }
        public long? Points { get; set; }
        public Customer Customer { get; set; } = new Customer { Name = "Ann", Age = 30 };
        public List<Line> Lines { get; set; } = new List<Line> { new Line { Qty = 1 } };
        public ImmutableArray<Line> Extras { get; set; } = ImmutableArray<Line>.Empty;
    }

    /// <summary>
    /// The caller's copy of Order, whose rules are cloned from Order's metadata.
    /// </summary>
    public class OrderCopy
    {
        public string Name { get; set; }
        public int Qty { get; set; }
        public short Priority { get; set; }
        public long Total { get; set; }
        public DateTime Placed { get; set; }
        public bool Paid { get; set; }
        public Guid Id { get; set; }
        public Colour Colour { get; set; }
        public int? Quantity { get; set; }
        public short? Rank { get; set; }
        public long? Points { get; set; }
        public DateTime? Shipped { get; set; }
        public bool? Gift { get; set; }
        public Guid? Ref { get; set; }
        public Customer Customer { get; set; }
        public List<Line> Lines { get; set; }
    }

    public class CustomerMetadata : ModelMetadata<Customer>
    {
        public CustomerMetadata(IRequiredFieldsRepository required, Lazy<IModelMetadataRepository> repository) : base(required, repository)
        { }

        protected override void LoadConstantFields()
        {
            AddRule(c => c.Name).IsRequired = true;
            AddRule(c => c.Age).Maximum = 120;
        }
    }

    public class LineMetadata : ModelMetadata<Line>
    {
        public LineMetadata(IRequiredFieldsRepository required, Lazy<IModelMetadataRepository> repository) : base(required, repository)
        { }

        protected override void LoadConstantFields()
        {
            AddRule(l => l.Qty).Minimum = 1;
        }
    }

    public class OrderMetadata : ModelMetadata<Order>
    {
        /// <summary>
        /// Counts LoadConstantFields runs across all instances; MetadataTests compares it before
        /// and after reads to show the constant rules are built once per type.
        /// </summary>
        public static int ConstantLoads;

        public OrderMetadata(IRequiredFieldsRepository required, Lazy<IModelMetadataRepository> repository) : base(required, repository)
        { }

        protected override void LoadConstantFields()
        {
            ConstantLoads++;
            var name = AddRule(o => o.Name);
            name.IsRequired = true;
            name.MaxLength = 5;
            var qty = AddRule(o => o.Qty, o => o.Paid);
            qty.Minimum = 1;
            qty.Maximum = 10;
            AddRule(o => o.Priority).Maximum = 5;
            AddRule(o => o.Total).Minimum = 0;
            AddRule(o => o.Placed);
            AddRule(o => o.Shipped).Maximum = new DateTime(2030, 1, 1);
            AddRule(o => o.Paid);
            AddRule(o => o.Gift).IsRequired = true;
            AddRule(o => o.Id);
            AddRule(o => o.Ref);
            // Enums go through AddEnumRule, which gives the EnumFieldRule kind.
            AddEnumRule(o => o.Colour).IsRequired = true;
            AddRule(o => o.Rank);
            AddRule(o => o.Points);
            AddRule(o => o.Customer, o => o.Paid).IsRequired = true;
            AddRule<List<Line>, Line>(o => o.Lines, o => o.Paid);
            // ImmutableArray<Line> gets a collection rule like List<Line>, both showing as
            // Enumerable in MetadataTests.
            AddRule<ImmutableArray<Line>, Line>(o => o.Extras).AllowsEmpty = true;
        }

        protected override void LoadDynamicFields(IRequiredFieldsRepository requiredFieldsRepository)
        {
            // Runs per instance and only when the repository can look up required fields; "Order"
            // and "Discount" are the keys InMemoryRepository answers from DiscountRequired.
            AddRule(o => o.Discount).IsRequired = requiredFieldsRepository.GetRequiredField("Order", "Discount", false);
        }
    }

    public class OrderCopyMetadata : ModelMetadata<OrderCopy, Order>
    {
        /// <summary>
        /// Reading repository.Value here means Order's metadata is created as soon as an
        /// OrderCopyMetadata is.
        /// </summary>
        public OrderCopyMetadata(IRequiredFieldsRepository required, Lazy<IModelMetadataRepository> repository)
            : base(required, repository, repository.Value.GetModelMetadata<Order>())
        { }

        protected override void LoadConstantFields()
        {
            CloneRule(c => c.Name, o => o.Name);
            CloneRule(c => c.Qty, o => o.Qty);
            CloneRule(c => c.Priority, o => o.Priority);
            CloneRule(c => c.Total, o => o.Total);
            CloneRule(c => c.Placed, o => o.Placed);
            CloneRule(c => c.Paid, o => o.Paid);
            CloneRule(c => c.Id, o => o.Id);
            // Colour needs CloneStructRule, the enum clone; MetadataTests shows it rejects a
            // non-enum int.
            CloneStructRule(c => c.Colour, o => o.Colour);
            // CloneNullableRule puts a plain source rule onto a nullable target, even under
            // another name: Quantity from Qty, Points from Total, Ref from Id.
            CloneNullableRule(c => c.Quantity, o => o.Qty);
            CloneNullableRule(c => c.Rank, o => o.Rank);
            CloneNullableRule(c => c.Points, o => o.Total);
            CloneNullableRule(c => c.Shipped, o => o.Shipped);
            CloneNullableRule(c => c.Gift, o => o.Gift);
            CloneNullableRule(c => c.Ref, o => o.Id);
            CloneRule(c => c.Customer, o => o.Customer);
            CloneRule(c => c.Lines, o => o.Lines);
        }
    }

    /// <summary>
    /// The caller's repositories, kept in memory.
    /// </summary>
    public class InMemoryRepository : IModelMetadataRepository, IRequiredFieldsRepository
    {
        /// <summary>
        /// True by default, so dynamic rules load unless a test turns the lookup off.
        /// </summary>
        public bool CanLookupRequiredFields { get; set; } = true;
        public bool DiscountRequired { get; set; }

        public bool GetRequiredField(string formName, string field, bool defaultValue)
        {
            // Only the Order form's Discount field is answered from DiscountRequired; every other
            // lookup gets the caller's default.
            return formName == "Order" && field == "Discount" ? DiscountRequired : defaultValue;
        }

        public IModelMetadata<T> GetModelMetadata<T>()
        {
            // Each call returns a new metadata object, with this repository behind the Lazy; types
            // other than the four get null.
            var lazy = new Lazy<IModelMetadataRepository>(() => this);
            object metadata = typeof(T) == typeof(Order) ? new OrderMetadata(this, lazy)
                : typeof(T) == typeof(Customer) ? new CustomerMetadata(this, lazy)
                : typeof(T) == typeof(Line) ? new LineMetadata(this, lazy)
                : typeof(T) == typeof(OrderCopy) ? new OrderCopyMetadata(this, lazy)
                : null;
            return (IModelMetadata<T>)metadata;
        }
    }

    /// <summary>
    /// The caller's factory: a DralanoAbstractValidator for any model type.
    /// </summary>
    public class DralanoValidatorFactory : ValidatorFactoryBase
    {
        private readonly IModelMetadataRepository _repository;

        public DralanoValidatorFactory(IModelMetadataRepository repository)
        {
            _repository = repository;
        }

        public override IValidator CreateInstance(Type validatorType)
        {
            // The requested type is a generic validator interface, so its first type argument is
            // the model type to validate.
            var modelType = validatorType.GetGenericArguments()[0];
            return (IValidator)Activator.CreateInstance(typeof(DralanoAbstractValidator<>).MakeGenericType(modelType), _repository, this);
        }
    }
}
