/*
 * Field rules for nullable int, long and short properties. Each can be created fresh, seeded from
 * a nullable or a non-nullable rule of the same number type, or configured from the same settings
 * type the non-nullable rule uses. Binding returns the rule builder unchanged.
 */
using AppService.Frameworks.Validation.Validators;
using FluentValidation;
using System;
using System.Linq.Expressions;

namespace AppService.Frameworks.Validation.ValidationRules
{
    /// <summary>
    /// Shares IntegerFieldRuleSettings with IntegerFieldRule, so one settings object can configure
    /// either form of an int field.
    /// </summary>
    public class NullableIntegerFieldRule<T> : FieldRule<T, int?, IntegerFieldRuleSettings>, INullableIntegerFieldRule
    {
        public NullableIntegerFieldRule(Expression<Func<T, int?>> expr, Func<T, bool> conditionFunc = null) : base(expr, conditionFunc)
        { }

        public NullableIntegerFieldRule(Expression<Func<T, int?>> expr, INullableIntegerFieldRule copyFrom, Func<T, bool> conditionFunc = null)
            : base(expr, conditionFunc)
        {
            // A null source rule throws ArgumentNullException before anything is copied.
            if (copyFrom == null)
            {
                throw new ArgumentNullException(nameof(copyFrom));
            }

            // Only the required flag is taken from the nullable source rule.
            IsRequired = copyFrom.IsRequired;
        }

        /// <summary>
        /// Overload taking a non-nullable int rule, so a nullable field can take on the required
        /// flag of an int field.
        /// </summary>
        public NullableIntegerFieldRule(Expression<Func<T, int?>> expr, IIntegerFieldRule copyFrom, Func<T, bool> conditionFunc = null)
            : base(expr, conditionFunc)
        {
            if (copyFrom == null)
            {
                throw new ArgumentNullException(nameof(copyFrom));
            }

            // Only IsRequired carries over; the Minimum and Maximum of the int source rule are not
            // copied.
            IsRequired = copyFrom.IsRequired;
        }

        public int? Minimum { get; set; }

        public int? Maximum { get; set; }

        /// <summary>
        /// Returns the builder as given, adding no checks.
        /// </summary>
        public override IRuleBuilder<T, int?> BindToValidator(DralanoAbstractValidator<T> validator, IValidatorFactory validatorFactory, IRuleBuilder<T, int?> ruleBuilder)
        {
            return ruleBuilder;
        }

        /// <summary>
        /// Reads the same int settings type that IntegerFieldRule reads, bounds included.
        /// </summary>
        public override void Config(IntegerFieldRuleSettings settings)
        {
            IsRequired = settings.IsRequired;
            IsGroupRequired = settings.IsGroupRequired;
            ValidationGroup = settings.ValidationGroup;
            Minimum = settings.Minimum;
            Maximum = settings.Maximum;
        }

    }

    /// <summary>
    /// Uses LongFieldRuleSettings, the settings type of LongFieldRule, for the nullable long form.
    /// </summary>
    public class NullableLongFieldRule<T> : FieldRule<T, long?, LongFieldRuleSettings>, INullableLongFieldRule
    {
        public NullableLongFieldRule(Expression<Func<T, long?>> expr, Func<T, bool> conditionFunc = null) : base(expr, conditionFunc)
        { }

        public NullableLongFieldRule(Expression<Func<T, long?>> expr, INullableLongFieldRule copyFrom, Func<T, bool> conditionFunc = null)
            : base(expr, conditionFunc)
        {
            if (copyFrom == null)
            {
                throw new ArgumentNullException(nameof(copyFrom));
            }

            // Only the required flag is taken from the nullable source rule.
            IsRequired = copyFrom.IsRequired;
        }

        /// <summary>
        /// Overload taking a non-nullable long rule, so a nullable long field can take on its
        /// required flag.
        /// </summary>
        public NullableLongFieldRule(Expression<Func<T, long?>> expr, ILongFieldRule copyFrom, Func<T, bool> conditionFunc = null)
            : base(expr, conditionFunc)
        {
            if (copyFrom == null)
            {
                throw new ArgumentNullException(nameof(copyFrom));
            }

            // The long source rule's Minimum and Maximum are not copied; only IsRequired is.
            IsRequired = copyFrom.IsRequired;
        }

        public long? Minimum { get; set; }

        public long? Maximum { get; set; }

        /// <summary>
        /// Returns the builder as given, adding no checks.
        /// </summary>
        public override IRuleBuilder<T, long?> BindToValidator(DralanoAbstractValidator<T> validator, IValidatorFactory validatorFactory, IRuleBuilder<T, long?> ruleBuilder)
        {
            return ruleBuilder;
        }

        /// <summary>
        /// Each call replaces every value, so the settings applied last win.
        /// </summary>
        public override void Config(LongFieldRuleSettings settings)
        {
            IsRequired = settings.IsRequired;
            IsGroupRequired = settings.IsGroupRequired;
            ValidationGroup = settings.ValidationGroup;
            Minimum = settings.Minimum;
            Maximum = settings.Maximum;
        }

    }

    /// <summary>
    /// Uses ShortFieldRuleSettings, the settings type of ShortFieldRule, for the nullable short
    /// form.
    /// </summary>
    public class NullableShortFieldRule<T> : FieldRule<T, short?, ShortFieldRuleSettings>, INullableShortFieldRule
    {
        public NullableShortFieldRule(Expression<Func<T, short?>> expr, Func<T, bool> conditionFunc = null) : base(expr, conditionFunc)
        { }

        public NullableShortFieldRule(Expression<Func<T, short?>> expr, INullableShortFieldRule copyFrom, Func<T, bool> conditionFunc = null)
            : base(expr, conditionFunc)
        {
            if (copyFrom == null)
            {
                throw new ArgumentNullException(nameof(copyFrom));
            }

            // Only the required flag is taken from the nullable source rule.
            IsRequired = copyFrom.IsRequired;
        }

        /// <summary>
        /// Overload taking a non-nullable short rule, so a nullable short field can take on its
        /// required flag.
        /// </summary>
        public NullableShortFieldRule(Expression<Func<T, short?>> expr, IShortFieldRule copyFrom, Func<T, bool> conditionFunc = null)
            : base(expr, conditionFunc)
        {
            if (copyFrom == null)
            {
                throw new ArgumentNullException(nameof(copyFrom));
            }

            // The short source rule's bounds are not copied; only IsRequired is.
            IsRequired = copyFrom.IsRequired;
        }

        public short? Minimum { get; set; }

        public short? Maximum { get; set; }

        /// <summary>
        /// Returns the builder as given, adding no checks.
        /// </summary>
        public override IRuleBuilder<T, short?> BindToValidator(DralanoAbstractValidator<T> validator, IValidatorFactory validatorFactory, IRuleBuilder<T, short?> ruleBuilder)
        {
            return ruleBuilder;
        }

        /// <summary>
        /// Each call replaces every value, so a later call with other settings overrides an earlier
        /// one.
        /// </summary>
        public override void Config(ShortFieldRuleSettings settings)
        {
            IsRequired = settings.IsRequired;
            IsGroupRequired = settings.IsGroupRequired;
            ValidationGroup = settings.ValidationGroup;
            Minimum = settings.Minimum;
            Maximum = settings.Maximum;
        }

    }
}
