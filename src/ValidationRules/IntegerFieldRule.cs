/*
 * Field rule for an int property that can bound its value with an inclusive minimum and maximum.
 * The bounds come from another rule or from settings, and they become FluentValidation checks when
 * the rule is bound to a validator.
 */
using System;
using FluentValidation;
using AppService.Frameworks.Validation.Validators;

namespace AppService.Frameworks.Validation.ValidationRules
{
    public class IntegerFieldRule<T> : FieldRule<T, int, IntegerFieldRuleSettings>, IIntegerFieldRule
    {
        public IntegerFieldRule(System.Linq.Expressions.Expression<Func<T, int>> expr, Func<T, bool> conditionFunc = null)
            : base(expr, conditionFunc)
        {

        }

        public IntegerFieldRule(System.Linq.Expressions.Expression<Func<T, int>> expr, IIntegerFieldRule copyFrom, Func<T, bool> conditionFunc = null)
            : base(expr, conditionFunc)
        {
            if (copyFrom == null)
            {
                throw new ArgumentNullException("copyFrom");
            }

            // Copies the required flag and both bounds, so the new rule checks the same range as
            // its source.
            this.IsRequired = copyFrom.IsRequired;
            this.Minimum = copyFrom.Minimum;
            this.Maximum = copyFrom.Maximum;
        }

        /// <summary>
        /// Null means no lower bound, and no check is added for it.
        /// </summary>
        public int? Minimum { get; set; }

        public int? Maximum { get; set; }

        public override IRuleBuilder<T, int> BindToValidator(DralanoAbstractValidator<T> validator, IValidatorFactory validatorFactory, IRuleBuilder<T, int> ruleBuilder)
        {
            // Both bounds are inclusive: with Minimum 1 and Maximum 10, the values 1 and 10 pass,
            // while 0 and 11 fail.
            if (this.Minimum.HasValue)
            {
                // The check goes through TryApplyWhen, and the builder it returns is kept, so the
                // maximum check chains onto this one.
                ruleBuilder = this.TryApplyWhen(ruleBuilder.GreaterThanOrEqualTo(this.Minimum.Value));
            }

            if (this.Maximum.HasValue)
            {
                ruleBuilder = this.TryApplyWhen(ruleBuilder.LessThanOrEqualTo(this.Maximum.Value));
            }

            return ruleBuilder;
        }

        /// <summary>
        /// Replaces every value on each call; a null bound in the settings removes that side of the
        /// range.
        /// </summary>
        public override void Config(IntegerFieldRuleSettings settings)
        {
            this.IsRequired = settings.IsRequired;
            this.IsGroupRequired = settings.IsGroupRequired;
            this.ValidationGroup = settings.ValidationGroup;
            this.Minimum = settings.Minimum;
            this.Maximum = settings.Maximum;
        }
    }
}
