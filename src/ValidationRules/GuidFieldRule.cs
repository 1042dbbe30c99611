/*
 * Rule for a Guid property that adds no checks of its own; what it contributes comes from the base
 * class's handling of IsRequired and the condition. It is configured from GuidFieldRuleSettings or
 * by copying IsRequired from another IGuidFieldRule.
 */
using System;
using FluentValidation;
using AppService.Frameworks.Validation.Validators;

namespace AppService.Frameworks.Validation.ValidationRules
{
    public class GuidFieldRule<T> : FieldRule<T, Guid, GuidFieldRuleSettings>, IGuidFieldRule
    {
        public GuidFieldRule(System.Linq.Expressions.Expression<Func<T, Guid>> expr, Func<T, bool> conditionFunc = null)
            : base(expr, conditionFunc)
        {

        }

        /// <summary>
        /// Copies IsRequired only; IsGroupRequired and ValidationGroup keep their defaults.
        /// </summary>
        public GuidFieldRule(System.Linq.Expressions.Expression<Func<T, Guid>> expr, IGuidFieldRule copyFrom, Func<T, bool> conditionFunc = null)
            : base(expr, conditionFunc)
        {
            if (copyFrom == null)
            {
                throw new ArgumentNullException("copyFrom");
            }

            this.IsRequired = copyFrom.IsRequired;
        }

        public override IRuleBuilder<T, Guid> BindToValidator(DralanoAbstractValidator<T> validator, IValidatorFactory validatorFactory, IRuleBuilder<T, Guid> ruleBuilder)
        {
            return ruleBuilder;
        }

        public override void Config(GuidFieldRuleSettings settings)
        {
            this.IsRequired = settings.IsRequired;
            this.IsGroupRequired = settings.IsGroupRequired;
            this.ValidationGroup = settings.ValidationGroup;
        }
    }
}
