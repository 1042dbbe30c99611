/*
 * Rule for a Guid? property with no checks of its own; a required field is enforced by the base's
 * NotNull, which fails when the value is null. It is built from an expression alone, by copying
 * IsRequired from either a nullable or a plain Guid rule, or through Config with
 * GuidFieldRuleSettings. That settings type is shared with the plain Guid rule.
 */
using System;
using FluentValidation;
using AppService.Frameworks.Validation.Validators;

namespace AppService.Frameworks.Validation.ValidationRules
{
    public class NullableGuidFieldRule<T> : FieldRule<T, Guid?, GuidFieldRuleSettings>, INullableGuidFieldRule
    {
        public NullableGuidFieldRule(System.Linq.Expressions.Expression<Func<T, Guid?>> expr, Func<T, bool> conditionFunc = null)
            : base(expr, conditionFunc)
        {

        }

        /// <summary>
        /// Copies IsRequired only; the overload below does the same from a plain Guid rule.
        /// </summary>
        public NullableGuidFieldRule(System.Linq.Expressions.Expression<Func<T, Guid?>> expr, INullableGuidFieldRule copyFrom, Func<T, bool> conditionFunc = null)
            : base(expr, conditionFunc)
        {
            if (copyFrom == null)
            {
                throw new ArgumentNullException("copyFrom");
            }

            this.IsRequired = copyFrom.IsRequired;
        }

        public NullableGuidFieldRule(System.Linq.Expressions.Expression<Func<T, Guid?>> expr, IGuidFieldRule copyFrom, Func<T, bool> conditionFunc = null)
            : base(expr, conditionFunc)
        {
            if (copyFrom == null)
            {
                throw new ArgumentNullException("copyFrom");
            }

            this.IsRequired = copyFrom.IsRequired;
        }

        public override IRuleBuilder<T, Guid?> BindToValidator(DralanoAbstractValidator<T> validator, IValidatorFactory validatorFactory, IRuleBuilder<T, Guid?> ruleBuilder)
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
