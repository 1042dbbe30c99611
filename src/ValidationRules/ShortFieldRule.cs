/*
 * Field rule for a short property with an optional inclusive range. The range is copied from
 * another rule or read from ShortFieldRuleSettings, and each bound that is present becomes a
 * comparison check when the rule is bound to a validator.
 */
using AppService.Frameworks.Validation.Validators;
using FluentValidation;
using System;
using System.Linq.Expressions;

namespace AppService.Frameworks.Validation.ValidationRules
{
    public class ShortFieldRule<T> : FieldRule<T, short, ShortFieldRuleSettings>, IShortFieldRule
    {

        public ShortFieldRule(Expression<Func<T, short>> expr, Func<T, bool> conditionFunc = null) : base(expr, conditionFunc)
        { }

        public ShortFieldRule(Expression<Func<T, short>> expr, IShortFieldRule copyFrom, Func<T, bool> conditionFunc = null)
            : base(expr, conditionFunc)
        {
            if (copyFrom == null)
            {
                throw new ArgumentNullException(nameof(copyFrom));
            }

            // The required flag and both bounds are copied, so the new rule enforces the source's
            // range.
            IsRequired = copyFrom.IsRequired;
            Minimum = copyFrom.Minimum;
            Maximum = copyFrom.Maximum;
        }

        /// <summary>
        /// Null leaves the lower side open.
        /// </summary>
        public short? Minimum { get; set; }

        public short? Maximum { get; set; }

        public override IRuleBuilder<T, short> BindToValidator(DralanoAbstractValidator<T> validator, IValidatorFactory validatorFactory, IRuleBuilder<T, short> ruleBuilder)
        {
            // With Minimum -5 and Maximum 5, the value -5 passes and -6 fails; 5 passes and 6
            // fails.
            if (Minimum.HasValue)
            {
                // The builder returned by TryApplyWhen is carried forward, so the maximum check
                // chains after this one.
                ruleBuilder = TryApplyWhen(ruleBuilder.GreaterThanOrEqualTo(Minimum.Value));
            }

            // Checked separately from Minimum, so a rule can bound only one side.
            if (Maximum.HasValue)
            {
                ruleBuilder = TryApplyWhen(ruleBuilder.LessThanOrEqualTo(Maximum.Value));
            }

            return ruleBuilder;
        }

        public override void Config(ShortFieldRuleSettings settings)
        {
            IsRequired = settings.IsRequired;
            IsGroupRequired = settings.IsGroupRequired;
            ValidationGroup = settings.ValidationGroup;
            Minimum = settings.Minimum;
            Maximum = settings.Maximum;
        }
    }

    /// <summary>
    /// Plain settings read by Config. A null bound means that side of the range is not checked.
    /// </summary>
    public class ShortFieldRuleSettings
    {
        public bool IsRequired { get; set; }
        public bool IsGroupRequired { get; set; }
        public string ValidationGroup { get; set; }
        public short? Minimum { get; set; }
        public short? Maximum { get; set; }
    }

}
