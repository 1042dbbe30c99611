/*
 * Builds a FluentValidation validator for Order from rules declared per model type, validates one
 * order that breaks those rules and one that keeps them, and prints a success line or the error
 * description for each. Repository hands out a new metadata object for Order, Address or Item.
 * Factory builds a DralanoAbstractValidator for the requested model type, passing it that
 * repository and the factory itself. Each validation outcome is wrapped in a CommandResult, and a
 * final successful result is mapped onto OrderSummary by member names.
 */
using System;
using System.Collections.Generic;
using AppService.Frameworks.Validation;
using AppService.Frameworks.Validation.ModelMetadata;
using AppService.Frameworks.Validation.Repositories;
using AppService.Frameworks.Validation.Validators;
using FluentValidation;

// The caller's part: models, their metadata, an in-memory repository and a validator factory.
var repository = new Repository();
var factory = new Factory(repository);
// GetValidator<Order> comes from FluentValidation's ValidatorFactoryBase, which asks
// CreateInstance below for a validator of IValidator<Order>.
var validator = factory.GetValidator<Order>();

// broken sets values outside the declared rules: an empty required Name, Quantity 12 above the
// maximum of 10, Floor 99 above Address's maximum of 50, and a second Item whose Qty 0 is below 1;
// valid keeps every value inside them.
var broken = new Order { Name = "", Quantity = 12, Address = new Address { Floor = 99 }, Items = new List<Item> { new Item { Qty = 1 }, new Item { Qty = 0 } } };
var valid = new Order { Name = "Pens", Quantity = 3, Address = new Address { Floor = 2 }, Items = new List<Item> { new Item { Qty = 5 } } };

foreach (var order in new[] { broken, valid })
{
    var fluentResult = validator.Validate(order);
    // Success wraps only the order, while Failure also carries the FluentValidation errors
    // converted to ValidationResults, which GetErrorDescription then lists numbered from 1.
    var result = fluentResult.IsValid ? CommandResult.Success(order) : CommandResult.Failure(order, fluentResult.AsValidationResults());
    Console.WriteLine(result.IsSuccess ? $"Order '{order.Name}' is valid." : result.GetErrorDescription());
}

// Map acts only on a successful result; on a failure ResultTests expects the errors and code to be
// kept and Result to be null.
var summary = CommandResult.Success(valid).Map<OrderSummary>();
Console.WriteLine($"Mapped to OrderSummary: Name = {summary.Result.Name}, Quantity = {summary.Result.Quantity}");

public class Order
{
    public string Name { get; set; }
    public int Quantity { get; set; }
    public Address Address { get; set; }
    public List<Item> Items { get; set; }
}

public class Address
{
    public int Floor { get; set; }
}

public class Item
{
    public int Qty { get; set; }
}

public class OrderSummary
{
    public string Name { get; set; }
    public int Quantity { get; set; }
}

public class OrderMetadata : ModelMetadata<Order>
{
    /// <summary>
    /// The same Repository fills both roles the base constructor takes: the required-fields lookup
    /// and, through the Lazy, the repository of other types' metadata.
    /// </summary>
    public OrderMetadata(Repository repository) : base(repository, new Lazy<IModelMetadataRepository>(() => repository)) { }

    protected override void LoadConstantFields()
    {
        // AddRule returns the rule it registers, so values assigned afterwards, such as Minimum
        // and Maximum on Quantity, configure that stored rule.
        AddRule(o => o.Name).IsRequired = true;
        var quantity = AddRule(o => o.Quantity);
        quantity.Minimum = 1;
        quantity.Maximum = 10;
        AddRule(o => o.Address).IsRequired = true;
        // Collection rules name both the collection type and the element type; MetadataTests shows
        // such a rule picks up the element type's metadata from the repository.
        AddRule<List<Item>, Item>(o => o.Items);
    }
}

public class AddressMetadata : ModelMetadata<Address>
{
    public AddressMetadata(Repository repository) : base(repository, new Lazy<IModelMetadataRepository>(() => repository)) { }

    protected override void LoadConstantFields() => AddRule(a => a.Floor).Maximum = 50;
}

public class ItemMetadata : ModelMetadata<Item>
{
    public ItemMetadata(Repository repository) : base(repository, new Lazy<IModelMetadataRepository>(() => repository)) { }

    protected override void LoadConstantFields() => AddRule(i => i.Qty).Minimum = 1;
}

public class Repository : IModelMetadataRepository, IRequiredFieldsRepository
{
    /// <summary>
    /// With false, LoadDynamicFields is not run, as the noLookup case in MetadataTests shows; none
    /// of these models declares dynamic fields anyway.
    /// </summary>
    public bool CanLookupRequiredFields => false;

    /// <summary>
    /// Every form and field gets the caller's default back.
    /// </summary>
    public bool GetRequiredField(string formName, string field, bool defaultValue) => defaultValue;

    public IModelMetadata<T> GetModelMetadata<T>()
    {
        // Each call builds a new metadata object; for any other type the value is null, and
        // casting null to the interface gives null rather than throwing.
        object metadata = typeof(T) == typeof(Order) ? new OrderMetadata(this)
            : typeof(T) == typeof(Address) ? new AddressMetadata(this)
            : typeof(T) == typeof(Item) ? new ItemMetadata(this)
            : null;
        return (IModelMetadata<T>)metadata;
    }
}

public class Factory : ValidatorFactoryBase
{
    private readonly IModelMetadataRepository _repository;

    public Factory(IModelMetadataRepository repository) => _repository = repository;

    /// <summary>
    /// validatorType is a generic interface such as IValidator&lt;Order&gt;, so its first type
    /// argument is the model type; Activator picks the constructor taking the repository and this
    /// factory at run time, so a mismatch only shows as an exception when this runs.
    /// </summary>
    public override IValidator CreateInstance(Type validatorType) =>
        (IValidator)Activator.CreateInstance(typeof(DralanoAbstractValidator<>).MakeGenericType(validatorType.GetGenericArguments()[0]), _repository, this);
}
