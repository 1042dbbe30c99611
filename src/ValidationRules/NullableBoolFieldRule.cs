/*
 * Rule for a bool? property with no checks of its own. Because the value can be null, the base's
 * NotNull makes a required field fail when it holds no value. It can be built from an expression
 * alone, copied from either a nullable or a plain bool rule, or filled from BoolFieldRuleSettings
 * through Config.
 */
using System;
using FluentValidation;
using AppService.Frameworks.Validation.Validators;

namespace AppService.Frameworks.Validation.ValidationRules
{
    public class NullableBoolFieldRule<T> : FieldRule<T, bool?, BoolFieldRuleSettings>, INullableBoolFieldRule
    {
        public NullableBoolFieldRule(System.Linq.Expressions.Expression<Func<T, bool?>> expr, Func<T, bool> conditionFunc = null)
            : base(expr, conditionFunc)
        {

        }

        /// <summary>
        /// Copies only IsRequired from a nullable bool rule; the next overload does the same from a
        /// plain bool rule.
        /// </summary>
        public NullableBoolFieldRule(System.Linq.Expressions.Expression<Func<T, bool?>> expr, INullableBoolFieldRule copyFrom, Func<T, bool> conditionFunc = null)
            : base(expr, conditionFunc)
        {
            if (copyFrom == null)
            {
                throw new ArgumentNullException("copyFrom");
            }

            this.IsRequired = copyFrom.IsRequired;
        }

        public NullableBoolFieldRule(System.Linq.Expressions.Expression<Func<T, bool?>> expr, IBoolFieldRule copyFrom, Func<T, bool> conditionFunc = null)
            : base(expr, conditionFunc)
        {
            if (copyFrom == null)
            {
                throw new ArgumentNullException("copyFrom");
            }

            this.IsRequired = copyFrom.IsRequired;
        }

        public override IRuleBuilder<T, bool?> BindToValidator(DralanoAbstractValidator<T> validator, IValidatorFactory validatorFactory, IRuleBuilder<T, bool?> ruleBuilder)
        {
            return ruleBuilder;
        }

        public override void Config(BoolFieldRuleSettings settings)
        {
            this.IsRequired = settings.IsRequired;
            this.IsGroupRequired = settings.IsGroupRequired;
            this.ValidationGroup = settings.ValidationGroup;
        }
    }
}
