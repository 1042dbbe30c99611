/*
 * Applies the same inclusive range checks as the DateTime rule to a DateTime? property, with each
 * unset bound falling back to the SqlDateTime limit. It can copy IsRequired and bounds from either
 * a nullable or a plain DateTime rule, so a plain rule's bounds can be applied to a nullable
 * property. It can also take them from DateTimeFieldRuleSettings through Config. When IsRequired
 * is set, the base's NotNull rejects a missing value.
 */
using System;
using System.Data.SqlTypes;
using FluentValidation;
using AppService.Frameworks.Validation.Validators;

namespace AppService.Frameworks.Validation.ValidationRules
{
    public class NullableDateTimeFieldRule<T> : FieldRule<T, DateTime?, DateTimeFieldRuleSettings>, INullableDateTimeFieldRule
    {
        public NullableDateTimeFieldRule(System.Linq.Expressions.Expression<Func<T, DateTime?>> expr, Func<T, bool> conditionFunc = null)
            : base(expr, conditionFunc)
        {

        }

        /// <summary>
        /// Both copy constructors copy IsRequired, Minimum and Maximum; the group settings are not
        /// copied.
        /// </summary>
        public NullableDateTimeFieldRule(System.Linq.Expressions.Expression<Func<T, DateTime?>> expr, INullableDateTimeFieldRule copyFrom, Func<T, bool> conditionFunc = null)
            : base(expr, conditionFunc)
        {
            if (copyFrom == null)
            {
                throw new ArgumentNullException("copyFrom");
            }

            this.IsRequired = copyFrom.IsRequired;
            this.Minimum = copyFrom.Minimum;
            this.Maximum = copyFrom.Maximum;
        }

        public NullableDateTimeFieldRule(System.Linq.Expressions.Expression<Func<T, DateTime?>> expr, IDateTimeFieldRule copyFrom, Func<T, bool> conditionFunc = null)
            : base(expr, conditionFunc)
        {
            if (copyFrom == null)
            {
                throw new ArgumentNullException("copyFrom");
            }

            this.IsRequired = copyFrom.IsRequired;
            this.Minimum = copyFrom.Minimum;
            this.Maximum = copyFrom.Maximum;
        }

        public DateTime? Minimum { get; set; }

        public DateTime? Maximum { get; set; }

        public override IRuleBuilder<T, DateTime?> BindToValidator(DralanoAbstractValidator<T> validator, IValidatorFactory validatorFactory, IRuleBuilder<T, DateTime?> ruleBuilder)
        {
            // Example: Minimum set to 1 January 2000 with Maximum unset gives a range from 1
            // January 2000 to the SqlDateTime maximum, so 31 December 1999 fails the second check.
            ruleBuilder = this.TryApplyWhen(ruleBuilder.LessThanOrEqualTo(this.Maximum ?? SqlDateTime.MaxValue.Value));
            ruleBuilder = this.TryApplyWhen(ruleBuilder.GreaterThanOrEqualTo(this.Minimum ?? SqlDateTime.MinValue.Value));
            return ruleBuilder;
        }

        public override void Config(DateTimeFieldRuleSettings settings)
        {
            this.IsRequired = settings.IsRequired;
            this.IsGroupRequired = settings.IsGroupRequired;
            this.ValidationGroup = settings.ValidationGroup;
            // After Config both bounds are non-null, so the fallbacks in BindToValidator matter
            // only for rules built or copied without Config.
            this.Minimum = settings.Minimum ?? SqlDateTime.MinValue.Value;
            this.Maximum = settings.Maximum ?? SqlDateTime.MaxValue.Value;
        }
    }
}
