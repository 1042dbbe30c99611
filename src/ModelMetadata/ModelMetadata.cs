/*
 * Holds the validation field rules for a model type T and loads them lazily on the first read of
 * Fields. A subclass supplies fixed rules in LoadConstantFields and optional per-instance rules in
 * LoadDynamicFields, both by calling the AddRule, AddEnumRule or Clone methods, which all append
 * to one list. Fixed rules are built once per T, snapshotted into a static cache under a lock, and
 * copied by later instances, so those instances share the same rule objects. Rules for nested
 * objects and collection elements get their own metadata from the model metadata repository. The
 * two-type subclass builds T's rules by copying the rules that another type's metadata defines for
 * matching properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using AppService.Frameworks.Validation.Repositories;
using AppService.Frameworks.Validation.ValidationRules;
using cyviRix.Framework.Extensions;

namespace AppService.Frameworks.Validation.ModelMetadata
{
    public abstract class ModelMetadata<T> : IModelMetadata<T>
    {
        /// <summary>
        /// Consulted on the first read of Fields: its CanLookupRequiredFields flag decides whether
        /// LoadDynamicFields runs, and the same instance is then passed in as that method's
        /// argument.
        /// </summary>
        protected readonly IRequiredFieldsRepository _requiredFieldsRepository;
        /// <summary>
        /// The Lazy value is touched only inside GetModelMetadata, so the repository is resolved
        /// when the first object, enumerable or cloned nested rule is added, not at construction.
        /// </summary>
        protected readonly Lazy<IModelMetadataRepository> _modelMetadataRepository;
        /// <summary>
        /// All of this instance's rules in insertion order: constant rules first, then dynamic
        /// rules, then anything added afterwards.
        /// </summary>
        private readonly List<FieldRule<T>> _fields = new List<FieldRule<T>>();
        /// <summary>
        /// Set only after both loading steps have run; ResetFields clears it so that the next read
        /// loads again.
        /// </summary>
        private bool _fieldsLoaded;
        /// <summary>
        /// Static members of a generic class exist once per closed T, so this lock and the cache
        /// are shared by every subclass instance with the same T.
        /// </summary>
        private static readonly object _constantFieldsLock = new object();
        /// <summary>
        /// Runs under the lock only while the cache is empty, so normally once per T and again
        /// after ResetFields; the rules it adds go into this instance's list, which is then copied
        /// into the cache.
        /// </summary>
        protected abstract void LoadConstantFields();

        /// <summary>
        /// It is very expensive to load all the fields from AOP. When
        /// loading fields that will not change, we may as well cache
        /// their metadata.
        /// </summary>
        private static List<FieldRule<T>> ConstantFields { get; set; }

        /// <summary>
        /// Only stores the dependencies; no rule is built until Fields is first read.
        /// </summary>
        protected ModelMetadata(IRequiredFieldsRepository requiredFieldsRepository, Lazy<IModelMetadataRepository> modelMetadataRepository)
        {
            _requiredFieldsRepository = requiredFieldsRepository;
            _modelMetadataRepository = modelMetadataRepository;
        }

        /// <summary>
        /// Returns the same list, typed as IFieldRule through IEnumerable covariance, so both
        /// interfaces trigger the same loading.
        /// </summary>
        IEnumerable<IFieldRule> IModelMetadata.Fields
        {
            get { return Fields; }
        }

        /// <summary>
        /// Loading order matters: constant rules go in first so that the snapshot taken in
        /// LoadCachedConstantFields holds only them, and none of this instance's dynamic rules.
        /// </summary>
        public IEnumerable<FieldRule<T>> Fields
        {
            get
            {
                if (!_fieldsLoaded)
                {
                    LoadCachedConstantFields();
                    // When the repository cannot look up fields, the list holds only the constant
                    // rules.
                    if (_requiredFieldsRepository.CanLookupRequiredFields)
                    {
                        LoadDynamicFields(_requiredFieldsRepository);
                    }
                    _fieldsLoaded = true;
                }

                // _fields holds all fields, constant and dynamic.
                return _fields;
            }
        }

        /// <summary>
        /// Empty by default. Rules added here are never cached, so each instance builds its own on
        /// its first read of Fields.
        /// </summary>
        protected virtual void LoadDynamicFields(IRequiredFieldsRepository requiredFieldsRepository)
        {
        }

        /// <summary>
        /// Rules added before the first read of Fields stay in the list, and if this instance is
        /// the one that fills the cache, they are included in the snapshot.
        /// </summary>
        protected void AddField(FieldRule<T> field)
        {
            _fields.Add(field);
        }

        /// <summary>
        /// Forces the Lazy repository on first use; object and enumerable rules call this to get
        /// the metadata of the nested type.
        /// </summary>
        protected IModelMetadata<TOther> GetModelMetadata<TOther>()
        {
            return _modelMetadataRepository.Value.GetModelMetadata<TOther>();
        }

        /// <summary>
        /// Reading Fields here triggers loading if needed. The name from GetFullPropertyName is
        /// compared for equality with each rule's FieldName. The first match wins, so with
        /// duplicate names a constant rule shadows a dynamic one; null comes back when nothing
        /// matches.
        /// </summary>
        public IFieldRule FindRuleByProperty<TProp>(Expression<Func<T, TProp>> expr)
        {
            var fieldName = expr.GetFullPropertyName();
            return Fields.FirstOrDefault(e => e.FieldName == fieldName);
        }

        /// <summary>
        /// Clears the shared cache for every instance of this T, but only this instance's list.
        /// The next read of Fields on this instance loads the rules again.
        /// </summary>
        public void ResetFields()
        {
            // Clear the cached fields
            ConstantFields = null;
            // Remove all loaded fields
            _fields.RemoveAll(e => true);
            _fieldsLoaded = false;
        }

        /// <summary>
        /// Fills this instance's list with the constant rules, either by building them when the
        /// cache is empty or by copying the cached snapshot.
        /// </summary>
        private void LoadCachedConstantFields()
        {
            // Double-locking
            if (ConstantFields == null)
            {
                // The outer null check skips the lock once the cache is filled. The inner check
                // stops a thread that waited on the lock from building the rules a second time.
                lock (_constantFieldsLock)
                {
                    if (ConstantFields == null)
                    {
                        LoadConstantFields();
                        // ToList copies the list, so dynamic rules added to _fields later do not
                        // enter the cache; the rule objects inside are the same instances.
                        ConstantFields = _fields.ToList();
                    }
                    else
                    {
                        // Another thread filled the cache while this one waited for the lock, so
                        // the snapshot is copied instead of rebuilt.
                        _fields.AddRange(ConstantFields);
                    }
                }
            }
            else
            {
                // Every later instance receives the very same rule objects, so state set on a rule
                // through one instance is visible to all instances of T.
                _fields.AddRange(ConstantFields);
            }
        }

        #region AddRule methods

        /// <summary>
        /// Each AddRule overload builds the rule kind that matches the property's type, appends it
        /// and returns it for further setup. C# picks the overload from the expression's result
        /// type: f =&gt; f.Age with an int Age gives an IntegerFieldRule. conditionFunc defaults to
        /// null and is handed to the rule unchanged.
        /// </summary>
        protected BoolFieldRule<T> AddRule(Expression<Func<T, bool>> expr, Func<T, bool> conditionFunc = null)
        {
            var rule = new BoolFieldRule<T>(expr, conditionFunc);
            AddField(rule);
            return rule;
        }

        protected DateTimeFieldRule<T> AddRule(Expression<Func<T, DateTime>> expr, Func<T, bool> conditionFunc = null)
        {
            var rule = new DateTimeFieldRule<T>(expr, conditionFunc);
            AddField(rule);
            return rule;
        }

        /// <summary>
        /// Adds a rule for an enumerable property of an object.  For example, suppose you had a type Foo
        /// which had a property List&lt;Bar&gt; Bars.  To define a rule for "Bars", you would call
        /// AddRule(f => f.Bars).
        /// </summary>
        protected EnumerableFieldRule<T, TEnumerable, TElement> AddRule<TEnumerable, TElement>(
            Expression<Func<T, TEnumerable>> expr, Func<T, bool> conditionFunc = null)
            where TEnumerable : IEnumerable<TElement>
        {
            // ElementMetadata keeps whatever the constructor set; only when it is null is the
            // metadata for TElement fetched from the repository.
            var rule = new EnumerableFieldRule<T, TEnumerable, TElement>(expr, conditionFunc);
            rule.ElementMetadata = rule.ElementMetadata ?? GetModelMetadata<TElement>();
            AddField(rule);
            return rule;
        }

        /// <summary>
        /// Has its own name because AddRule with an enum property binds to the generic
        /// AddRule&lt;TObject&gt;, since no non-generic overload accepts an enum, and that would
        /// yield an ObjectFieldRule.
        /// </summary>
        protected EnumFieldRule<T, TObject> AddEnumRule<TObject>(Expression<Func<T, TObject>> expr, Func<T, bool> conditionFunc = null)
        {
            var rule = new EnumFieldRule<T, TObject>(expr, conditionFunc);
            AddField(rule);
            return rule;
        }

        protected GuidFieldRule<T> AddRule(Expression<Func<T, Guid>> expr, Func<T, bool> conditionFunc = null)
        {
            var rule = new GuidFieldRule<T>(expr, conditionFunc);
            AddField(rule);
            return rule;
        }

        protected IntegerFieldRule<T> AddRule(Expression<Func<T, int>> expr, Func<T, bool> conditionFunc = null)
        {
            var rule = new IntegerFieldRule<T>(expr, conditionFunc);
            AddField(rule);
            return rule;
        }

        protected ShortFieldRule<T> AddRule(Expression<Func<T, Int16>> expr, Func<T, bool> conditionFunc = null)
        {
            var rule = new ShortFieldRule<T>(expr, conditionFunc);
            AddField(rule);
            return rule;
        }

        protected LongFieldRule<T> AddRule(Expression<Func<T, long>> expr, Func<T, bool> conditionFunc = null)
        {
            var rule = new LongFieldRule<T>(expr, conditionFunc);
            AddField(rule);
            return rule;
        }

        protected NullableBoolFieldRule<T> AddRule(Expression<Func<T, bool?>> expr, Func<T, bool> conditionFunc = null)
        {
            var rule = new NullableBoolFieldRule<T>(expr, conditionFunc);
            AddField(rule);
            return rule;
        }

        protected NullableDateTimeFieldRule<T> AddRule(Expression<Func<T, DateTime?>> expr, Func<T, bool> conditionFunc = null)
        {
            var rule = new NullableDateTimeFieldRule<T>(expr, conditionFunc);
            AddField(rule);
            return rule;
        }

        protected NullableGuidFieldRule<T> AddRule(Expression<Func<T, Guid?>> expr, Func<T, bool> conditionFunc = null)
        {
            var rule = new NullableGuidFieldRule<T>(expr, conditionFunc);
            AddField(rule);
            return rule;
        }

        protected NullableShortFieldRule<T> AddRule(Expression<Func<T, Int16?>> expr, Func<T, bool> conditionFunc = null)
        {
            var rule = new NullableShortFieldRule<T>(expr, conditionFunc);
            AddField(rule);
            return rule;
        }

        protected NullableIntegerFieldRule<T> AddRule(Expression<Func<T, int?>> expr, Func<T, bool> conditionFunc = null)
        {
            var rule = new NullableIntegerFieldRule<T>(expr, conditionFunc);
            AddField(rule);
            return rule;
        }

        protected NullableLongFieldRule<T> AddRule(Expression<Func<T, long?>> expr, Func<T, bool> conditionFunc = null)
        {
            var rule = new NullableLongFieldRule<T>(expr, conditionFunc);
            AddField(rule);
            return rule;
        }

        /// <summary>
        /// Catch-all for any other property type. For string, bool, int and the other listed types
        /// this overload ties with the non-generic one, and C# prefers the non-generic overload.
        /// </summary>
        protected ObjectFieldRule<T, TObject> AddRule<TObject>(Expression<Func<T, TObject>> expr, Func<T, bool> conditionFunc = null)
        {
            var rule = new ObjectFieldRule<T, TObject>(expr, conditionFunc);
            // Same fallback as the enumerable overload: metadata for TObject is looked up only
            // when the rule has none.
            rule.ElementMetadata = rule.ElementMetadata ?? GetModelMetadata<TObject>();
            AddField(rule);
            return rule;
        }

        protected StringFieldRule<T> AddRule(Expression<Func<T, string>> expr, Func<T, bool> conditionFunc = null)
        {
            var rule = new StringFieldRule<T>(expr, conditionFunc);
            AddField(rule);
            return rule;
        }

        #endregion
    }

    /// <summary>
    /// Builds T's rules by copying the rules that TOther's metadata holds, for properties named by
    /// pairs of expressions. Each Clone method returns null and adds nothing when the source has no
    /// rule for the source property.
    /// </summary>
    public abstract class ModelMetadata<T, TOther> : ModelMetadata<T>, IModelMetadata<T>
    {
        /// <summary>
        /// Source metadata; each clone lookup reads its Fields, which loads them on first use.
        /// </summary>
        private readonly IModelMetadata<TOther> _clonedFrom;

        protected ModelMetadata(IRequiredFieldsRepository requiredFieldsRepository,
            Lazy<IModelMetadataRepository> modelMetadataRepository, IModelMetadata<TOther> clonedFrom)
            : base(requiredFieldsRepository, modelMetadataRepository)
        {
            _clonedFrom = clonedFrom;
        }

        /// <summary>
        /// For reference-type properties: an enumerable source rule is routed to
        /// CloneEnumerableRule, and any other source rule becomes an object rule.
        /// </summary>
        protected IFieldRule CloneRule<TProp, TPropOther>(Expression<Func<T, TProp>> exprDest, Expression<Func<TOther, TPropOther>> exprSource, Func<T, bool> conditionFunc = null)
            where TProp : class
            where TPropOther : class
        {
            var otherRule = _clonedFrom.FindRuleByProperty(exprSource);
            if (otherRule == null)
            {
                return null;
            }
            if (otherRule is IEnumerableFieldRule)
            {
                // The element type is the argument of the IEnumerable<X> that the property type
                // implements (or is), so arrays, lists and dictionaries all clone.
                var destElementType = (typeof(TProp).GetInterface("IEnumerable`1") ?? typeof(TProp)).GenericTypeArguments[0];
                // Example: List<Address> yields IEnumerable<Address> and so Address. For a
                // property typed IEnumerable<Address> itself, GetInterface finds nothing and the
                // fallback reads Address from the type directly.
                var srcElementType = (typeof(TPropOther).GetInterface("IEnumerable`1") ?? typeof(TPropOther)).GenericTypeArguments[0];
                // Reflection is needed because the element types are known only at run time. The
                // four type arguments follow CloneEnumerableRule's parameter order, and
                // conditionFunc is passed explicitly because Invoke needs a value for every
                // parameter.
                return (IFieldRule)GetType().GetMethod("CloneEnumerableRule",
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .MakeGenericMethod(destElementType, typeof(TProp), srcElementType, typeof(TPropOther))
                    .Invoke(this, new object[] { exprDest, exprSource, conditionFunc });
            }
            else
            {
                // The cast expects an object rule from the source; any other rule kind throws
                // InvalidCastException.
                var rule = new ObjectFieldRule<T, TProp>(exprDest, (IObjectFieldRule)otherRule, conditionFunc);
                // Set unconditionally, unlike the ?? form in AddRule, so the nested metadata is
                // always that of the destination type TProp.
                rule.ElementMetadata = GetModelMetadata<TProp>();
                AddField(rule);
                return rule;
            }
        }
        /// <summary>
        /// A struct property can be cloned only when it is an enum. The enum check runs before the
        /// lookup, so a non-enum TProp throws even when the source has no rule.
        /// </summary>
        protected EnumFieldRule<T, TProp> CloneStructRule<TProp, TPropOther>(Expression<Func<T, TProp>> exprDest, Expression<Func<TOther, TPropOther>> exprSource, Func<T, bool> conditionFunc = null)
            where TProp : struct
            where TPropOther : struct
        {
            if (typeof(TProp).IsEnum)
            {

                var otherRule = _clonedFrom.FindRuleByProperty(exprSource);
                if (otherRule == null)
                {
                    return null;
                }

                // The source must be an enum rule, or the cast throws.
                var rule = new EnumFieldRule<T, TProp>(exprDest, (IEnumFieldRule)otherRule, conditionFunc);
                AddField(rule);
                return rule;
            }
            throw new ArgumentException("TProp must be an enum");
        }

        /// <summary>
        /// Non-nullable clones cast the source rule directly, so a source rule of another kind
        /// throws InvalidCastException; the Guid, DateTime, string, int, short and long versions
        /// below follow the same pattern.
        /// </summary>
        protected BoolFieldRule<T> CloneRule(Expression<Func<T, bool>> exprDest, Expression<Func<TOther, bool>> exprSource, Func<T, bool> conditionFunc = null)
        {
            var otherRule = _clonedFrom.FindRuleByProperty(exprSource);
            if (otherRule == null)
            {
                return null;
            }

            var rule = new BoolFieldRule<T>(exprDest, (IBoolFieldRule)otherRule, conditionFunc);
            AddField(rule);
            return rule;
        }

        /// <summary>
        /// Accepts either a nullable or a plain bool source rule and tries the nullable interface
        /// first. Any other kind throws ArgumentNullException naming exprSource. The Guid,
        /// DateTime, int, short and long versions repeat this shape.
        /// </summary>
        protected NullableBoolFieldRule<T> CloneNullableRule(Expression<Func<T, bool?>> exprDest, Expression<Func<TOther, bool?>> exprSource, Func<T, bool> conditionFunc = null)
        {
            var otherRule = _clonedFrom.FindRuleByProperty(exprSource);
            if (otherRule == null)
            {
                return null;
            }

            var nullableOtherRule = otherRule as INullableBoolFieldRule;
            var nonNullableOtherRule = otherRule as IBoolFieldRule;
            NullableBoolFieldRule<T> rule = null;
            if (nullableOtherRule != null)
            {
                rule = new NullableBoolFieldRule<T>(exprDest, nullableOtherRule, conditionFunc);
            }
            else if (nonNullableOtherRule != null)
            {
                rule = new NullableBoolFieldRule<T>(exprDest, nonNullableOtherRule, conditionFunc);

            }
            else
            {
                throw new ArgumentNullException("exprSource", "Could not find appropriate field rule from expression.");
            }

            AddField(rule);
            return rule;
        }

        protected GuidFieldRule<T> CloneRule(Expression<Func<T, Guid>> exprDest, Expression<Func<TOther, Guid>> exprSource, Func<T, bool> conditionFunc = null)
        {
            var otherRule = _clonedFrom.FindRuleByProperty(exprSource);
            if (otherRule == null)
            {
                return null;
            }

            var rule = new GuidFieldRule<T>(exprDest, (IGuidFieldRule)otherRule, conditionFunc);
            AddField(rule);
            return rule;
        }

        protected NullableGuidFieldRule<T> CloneNullableRule(Expression<Func<T, Guid?>> exprDest, Expression<Func<TOther, Guid?>> exprSource, Func<T, bool> conditionFunc = null)
        {
            var otherRule = _clonedFrom.FindRuleByProperty(exprSource);
            if (otherRule == null)
            {
                return null;
            }

            var nullableOtherRule = otherRule as INullableGuidFieldRule;
            var nonNullableOtherRule = otherRule as IGuidFieldRule;
            NullableGuidFieldRule<T> rule = null;
            if (nullableOtherRule != null)
            {
                rule = new NullableGuidFieldRule<T>(exprDest, nullableOtherRule, conditionFunc);
            }
            else if (nonNullableOtherRule != null)
            {
                rule = new NullableGuidFieldRule<T>(exprDest, nonNullableOtherRule, conditionFunc);
            }
            else
            {
                throw new ArgumentNullException("exprSource", "Could not find appropriate field rule from expression.");
            }

            AddField(rule);
            return rule;
        }

        protected DateTimeFieldRule<T> CloneRule(Expression<Func<T, DateTime>> exprDest, Expression<Func<TOther, DateTime>> exprSource, Func<T, bool> conditionFunc = null)
        {
            var otherRule = _clonedFrom.FindRuleByProperty(exprSource);
            if (otherRule == null)
            {
                return null;
            }

            var rule = new DateTimeFieldRule<T>(exprDest, (IDateTimeFieldRule)otherRule, conditionFunc);
            AddField(rule);
            return rule;
        }

        protected NullableDateTimeFieldRule<T> CloneNullableRule(Expression<Func<T, DateTime?>> exprDest, Expression<Func<TOther, DateTime?>> exprSource, Func<T, bool> conditionFunc = null)
        {
            var otherRule = _clonedFrom.FindRuleByProperty(exprSource);
            if (otherRule == null)
            {
                return null;
            }

            var nullableOtherRule = otherRule as INullableDateTimeFieldRule;
            var nonNullableOtherRule = otherRule as IDateTimeFieldRule;
            NullableDateTimeFieldRule<T> rule = null;
            if (nullableOtherRule != null)
            {
                rule = new NullableDateTimeFieldRule<T>(exprDest, nullableOtherRule, conditionFunc);
            }
            else if (nonNullableOtherRule != null)
            {
                rule = new NullableDateTimeFieldRule<T>(exprDest, nonNullableOtherRule, conditionFunc);
            }
            else
            {
                throw new ArgumentNullException("exprSource", "Could not find appropriate field rule from expression.");
            }

            AddField(rule);
            return rule;
        }

        protected StringFieldRule<T> CloneRule(Expression<Func<T, string>> exprDest, Expression<Func<TOther, string>> exprSource, Func<T, bool> conditionFunc = null)
        {
            var otherRule = _clonedFrom.FindRuleByProperty(exprSource);
            if (otherRule == null)
            {
                return null;
            }

            var rule = new StringFieldRule<T>(exprDest, (IStringFieldRule)otherRule, conditionFunc);
            AddField(rule);
            return rule;
        }

        protected IntegerFieldRule<T> CloneRule(Expression<Func<T, int>> exprDest, Expression<Func<TOther, int>> exprSource, Func<T, bool> conditionFunc = null)
        {
            var otherRule = _clonedFrom.FindRuleByProperty(exprSource);
            if (otherRule == null)
            {
                return null;
            }

            var rule = new IntegerFieldRule<T>(exprDest, (IIntegerFieldRule)otherRule, conditionFunc);
            AddField(rule);
            return rule;
        }

        protected NullableIntegerFieldRule<T> CloneNullableRule(Expression<Func<T, int?>> exprDest, Expression<Func<TOther, int?>> exprSource, Func<T, bool> conditionFunc = null)
        {
            var otherRule = _clonedFrom.FindRuleByProperty(exprSource);
            if (otherRule == null)
            {
                return null;
            }

            var nullableOtherRule = otherRule as INullableIntegerFieldRule;
            var nonNullableOtherRule = otherRule as IIntegerFieldRule;
            NullableIntegerFieldRule<T> rule = null;
            if (nullableOtherRule != null)
            {
                rule = new NullableIntegerFieldRule<T>(exprDest, nullableOtherRule, conditionFunc);
            }
            else if (nonNullableOtherRule != null)
            {
                rule = new NullableIntegerFieldRule<T>(exprDest, nonNullableOtherRule, conditionFunc);
            }
            else
            {
                throw new ArgumentNullException("exprSource", "Could not find appropriate field rule from expression.");
            }

            AddField(rule);
            return rule;
        }

        protected ShortFieldRule<T> CloneRule(Expression<Func<T, Int16>> exprDest, Expression<Func<TOther, Int16>> exprSource, Func<T, bool> conditionFunc = null)
        {
            var otherRule = _clonedFrom.FindRuleByProperty(exprSource);
            if (otherRule == null)
            {
                return null;
            }

            var rule = new ShortFieldRule<T>(exprDest, (IShortFieldRule)otherRule, conditionFunc);
            AddField(rule);
            return rule;
        }

        protected NullableShortFieldRule<T> CloneNullableRule(Expression<Func<T, Int16?>> exprDest, Expression<Func<TOther, Int16?>> exprSource, Func<T, bool> conditionFunc = null)
        {
            var otherRule = _clonedFrom.FindRuleByProperty(exprSource);
            if (otherRule == null)
            {
                return null;
            }

            var nullableOtherRule = otherRule as INullableShortFieldRule;
            var nonNullableOtherRule = otherRule as IShortFieldRule;
            NullableShortFieldRule<T> rule = null;
            if (nullableOtherRule != null)
            {
                rule = new NullableShortFieldRule<T>(exprDest, nullableOtherRule, conditionFunc);
            }
            else if (nonNullableOtherRule != null)
            {
                rule = new NullableShortFieldRule<T>(exprDest, nonNullableOtherRule, conditionFunc);
            }
            else
            {
                throw new ArgumentNullException("exprSource", "Could not find appropriate field rule from expression.");
            }

            AddField(rule);
            return rule;
        }

        protected LongFieldRule<T> CloneRule(Expression<Func<T, long>> exprDest, Expression<Func<TOther, long>> exprSource, Func<T, bool> conditionFunc = null)
        {
            var otherRule = _clonedFrom.FindRuleByProperty(exprSource);
            if (otherRule == null)
            {
                return null;
            }

            var rule = new LongFieldRule<T>(exprDest, (ILongFieldRule)otherRule, conditionFunc);
            AddField(rule);
            return rule;
        }

        protected NullableLongFieldRule<T> CloneNullableRule(Expression<Func<T, long?>> exprDest, Expression<Func<TOther, long?>> exprSource, Func<T, bool> conditionFunc = null)
        {
            var otherRule = _clonedFrom.FindRuleByProperty(exprSource);
            if (otherRule == null)
            {
                return null;
            }

            var nullableOtherRule = otherRule as INullableLongFieldRule;
            var nonNullableOtherRule = otherRule as ILongFieldRule;
            NullableLongFieldRule<T> rule = null;
            if (nullableOtherRule != null)
            {
                rule = new NullableLongFieldRule<T>(exprDest, nullableOtherRule, conditionFunc);
            }
            else if (nonNullableOtherRule != null)
            {
                rule = new NullableLongFieldRule<T>(exprDest, nonNullableOtherRule, conditionFunc);
            }
            else
            {
                throw new ArgumentNullException("exprSource", "Could not find appropriate field rule from expression.");
            }

            AddField(rule);
            return rule;
        }

        /// <summary>
        /// Normally reached through reflection from CloneRule, but it can be called directly with
        /// explicit type arguments. Its type parameter order, element before collection, must stay
        /// in step with the MakeGenericMethod call.
        /// </summary>
        protected EnumerableFieldRule<T, TEnumerable, TElement> CloneEnumerableRule<TElement, TEnumerable, TElementOther, TEnumerableOther>(
            Expression<Func<T, TEnumerable>> exprDest,
            Expression<Func<TOther, TEnumerableOther>> exprSource,
            Func<T, bool> conditionFunc = null)
            where TEnumerable : IEnumerable<TElement>
            where TEnumerableOther : IEnumerable<TElementOther>
        {
            var otherRule = _clonedFrom.FindRuleByProperty(exprSource);
            if (otherRule == null)
            {
                return null;
            }

            // The source must be an enumerable rule; otherwise the cast throws.
            var rule = new EnumerableFieldRule<T, TEnumerable, TElement>(exprDest, (IEnumerableFieldRule)otherRule, conditionFunc);
            // Metadata comes from the destination element type TElement, not from the source, so
            // elements are checked with the rules registered for TElement.
            rule.ElementMetadata = GetModelMetadata<TElement>();
            AddField(rule);
            return rule;
        }
    }
}
