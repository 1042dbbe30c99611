/*
 * Field rule for a long property with an optional inclusive range. The range is copied from
 * another rule or read from LongFieldRuleSettings, and each bound that is set becomes a comparison
 * check when the rule is bound to a validator.
 */
using AppService.Frameworks.Validation.Validators;
using FluentValidation;
using System;
using System.Linq.Expressions;

namespace AppService.Frameworks.Validation.ValidationRules
{
    public class LongFieldRule<T> : FieldRule<T, long, LongFieldRuleSettings>, ILongFieldRule
    {

        public LongFieldRule(Expression<Func<T, long>> expr, Func<T, bool> conditionFunc = null) : base(expr, conditionFunc)
        { }

        public LongFieldRule(Expression<Func<T, long>> expr, ILongFieldRule copyFrom, Func<T, bool> conditionFunc = null)
            : base(expr, conditionFunc)
        {
            if (copyFrom == null)
            {
                throw new ArgumentNullException(nameof(copyFrom));
            }

            // The required flag and both bounds are copied, so the source's range applies here
            // too.
            IsRequired = copyFrom.IsRequired;
            Minimum = copyFrom.Minimum;
            Maximum = copyFrom.Maximum;
        }

        /// <summary>
        /// Null leaves the lower side unbounded.
        /// </summary>
        public long? Minimum { get; set; }

        public long? Maximum { get; set; }

        public override IRuleBuilder<T, long> BindToValidator(DralanoAbstractValidator<T> validator, IValidatorFactory validatorFactory, IRuleBuilder<T, long> ruleBuilder)
        {
            // Each bound is checked on its own, so a rule with only Maximum set adds only the
            // less-than-or-equal check.
            if (Minimum.HasValue)
            {
                // The builder returned by TryApplyWhen replaces the local one, so the next check
                // is added after this one.
                ruleBuilder = TryApplyWhen(ruleBuilder.GreaterThanOrEqualTo(Minimum.Value));
            }

            if (Maximum.HasValue)
            {
                // Inclusive: with Maximum 100, the value 100 passes and 101 fails.
                ruleBuilder = TryApplyWhen(ruleBuilder.LessThanOrEqualTo(Maximum.Value));
            }

            return ruleBuilder;
        }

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
    /// Plain settings read by Config. A null Minimum or Maximum leaves that side of the range open.
    /// </summary>
    public class LongFieldRuleSettings
    {
        public bool IsRequired { get; set; }
        public bool IsGroupRequired { get; set; }
        public string ValidationGroup { get; set; }
        public long? Minimum { get; set; }
        public long? Maximum { get; set; }
    }

}
