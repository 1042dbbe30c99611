/*
 * Field rule for an enum-like property of any type TObject. It keeps the required flag and the
 * group settings, which come from another rule or from settings, and it adds no checks of its own
 * when bound.
 */
using AppService.Frameworks.Validation.Validators;
using FluentValidation;
using System;
using System.Linq.Expressions;

namespace AppService.Frameworks.Validation.ValidationRules
{
    public class EnumFieldRule<T, TObject> : FieldRule<T, TObject, EnumFieldRuleSettings>, IEnumFieldRule
    {
        public EnumFieldRule(Expression<Func<T, TObject>> expr, Func<T, bool> conditionFunc = null) : base(expr, conditionFunc)
        { }

        public EnumFieldRule(Expression<Func<T, TObject>> expr, IEnumFieldRule copyFrom, Func<T, bool> conditionFunc = null)
            : base(expr, conditionFunc)
        {
            // A null source rule throws ArgumentNullException before any value is copied.
            if (copyFrom == null)
            {
                throw new ArgumentNullException(nameof(copyFrom));
            }

            // Only the required flag carries over from the source rule; the group settings are
            // left as they were.
            IsRequired = copyFrom.IsRequired;
        }

        public override IRuleBuilder<T, TObject> BindToValidator(DralanoAbstractValidator<T> validator, IValidatorFactory validatorFactory, IRuleBuilder<T, TObject> ruleBuilder)
        {
            // The builder is returned as given, so this field gets no added checks.
            return ruleBuilder;
        }

        /// <summary>
        /// Each call replaces all three values, so the last settings applied win.
        /// </summary>
        public override void Config(EnumFieldRuleSettings settings)
        {
            IsRequired = settings.IsRequired;
            IsGroupRequired = settings.IsGroupRequired;
            ValidationGroup = settings.ValidationGroup;
        }
    }

    public class EnumFieldRuleSettings
    {
        public bool IsRequired { get; set; }
        public bool IsGroupRequired { get; set; }
        public string ValidationGroup { get; set; }
    }

}
