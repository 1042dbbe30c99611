/*
 * Validates a DateTime property against an inclusive range, where an unset end falls back to the
 * range SqlDateTime can store. A rule is built from an expression alone, by copying IsRequired and
 * bounds from another IDateTimeFieldRule, or filled from DateTimeFieldRuleSettings through Config.
 * BindToValidator then adds the range checks to the builder the base class has started.
 */
using System;
using System.Data.SqlTypes;
using FluentValidation;
using AppService.Frameworks.Validation.Validators;

namespace AppService.Frameworks.Validation.ValidationRules
{
    public class DateTimeFieldRule<T> : FieldRule<T, DateTime, DateTimeFieldRuleSettings>, IDateTimeFieldRule
    {
        public DateTimeFieldRule(System.Linq.Expressions.Expression<Func<T, DateTime>> expr, Func<T, bool> conditionFunc = null)
            : base(expr, conditionFunc)
        {

        }

        /// <summary>
        /// Copies IsRequired, Minimum and Maximum only; IsGroupRequired and ValidationGroup keep
        /// their defaults.
        /// </summary>
        public DateTimeFieldRule(System.Linq.Expressions.Expression<Func<T, DateTime>> expr, IDateTimeFieldRule copyFrom, Func<T, bool> conditionFunc = null)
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

        public override IRuleBuilder<T, DateTime> BindToValidator(DralanoAbstractValidator<T> validator, IValidatorFactory validatorFactory, IRuleBuilder<T, DateTime> ruleBuilder)
        {
            // Maximum is checked first, then Minimum. With both unset, dates from 1 January 1753
            // to the end of 9999 pass, so 1 January 1700 fails the second check.
            ruleBuilder = this.TryApplyWhen(ruleBuilder.LessThanOrEqualTo(this.Maximum ?? SqlDateTime.MaxValue.Value));
            ruleBuilder = this.TryApplyWhen(ruleBuilder.GreaterThanOrEqualTo(this.Minimum ?? SqlDateTime.MinValue.Value));
            return ruleBuilder;
        }

        public override void Config(DateTimeFieldRuleSettings settings)
        {
            this.IsRequired = settings.IsRequired;
            this.IsGroupRequired = settings.IsGroupRequired;
            this.ValidationGroup = settings.ValidationGroup;
            this.Minimum = settings.Minimum ?? SqlDateTime.MinValue.Value;
            this.Maximum = settings.Maximum ?? SqlDateTime.MaxValue.Value;
        }
    }
}
