/*
 * Field rule for a bool property. It holds the required flag and the group settings, which come
 * from another rule or from settings, and it adds no checks of its own when bound to a validator.
 */
using AppService.Frameworks.Validation.Validators;
using FluentValidation;
using System;
using System.Linq.Expressions;

namespace AppService.Frameworks.Validation.ValidationRules
{
    public class BoolFieldRule<T> : FieldRule<T, bool, BoolFieldRuleSettings>, IBoolFieldRule
    {
        public BoolFieldRule(Expression<Func<T, bool>> expr, Func<T, bool> conditionFunc = null) : base(expr, conditionFunc)
        { }

        public BoolFieldRule(Expression<Func<T, bool>> expr, IBoolFieldRule copyFrom, Func<T, bool> conditionFunc = null)
            : base(expr, conditionFunc)
        {
            // A null source rule throws before any value is copied.
            if (copyFrom == null)
            {
                throw new ArgumentNullException(nameof(copyFrom));
            }

            // Only the required flag is copied from the source rule; the group settings are not
            // copied.
            IsRequired = copyFrom.IsRequired;
        }

        public override IRuleBuilder<T, bool> BindToValidator(DralanoAbstractValidator<T> validator, IValidatorFactory validatorFactory, IRuleBuilder<T, bool> ruleBuilder)
        {
            // The builder comes back unchanged, so binding adds no checks for this field.
            return ruleBuilder;
        }

        /// <summary>
        /// Each call overwrites all three values, so the settings applied last win.
        /// </summary>
        public override void Config(BoolFieldRuleSettings settings)
        {
            IsRequired = settings.IsRequired;
            IsGroupRequired = settings.IsGroupRequired;
            ValidationGroup = settings.ValidationGroup;
        }
    }

    public class BoolFieldRuleSettings
    {
        public bool IsRequired { get; set; }
        public bool IsGroupRequired { get; set; }
        public string ValidationGroup { get; set; }
    }

}
