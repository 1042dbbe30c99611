/*
 * Validates a string property's length and, when required, that it is not empty. Bounds come from
 * Config or are copied, together with IsRequired, from another IStringFieldRule. BindToValidator
 * turns them into one Length check, leaving an unset end open.
 */
using System;
using FluentValidation;
using AppService.Frameworks.Validation.Validators;

namespace AppService.Frameworks.Validation.ValidationRules
{
    public class StringFieldRule<T> : FieldRule<T, string, StringFieldRuleSettings>, IStringFieldRule
    {
        public StringFieldRule(System.Linq.Expressions.Expression<Func<T, string>> expr, Func<T, bool> conditionFunc = null)
            : base(expr, conditionFunc)
        {

        }

        public StringFieldRule(System.Linq.Expressions.Expression<Func<T, string>> expr, IStringFieldRule copyFrom, Func<T, bool> conditionFunc = null)
            : base(expr, conditionFunc)
        {
            if (copyFrom == null)
            {
                throw new ArgumentNullException("copyFrom");
            }

            this.IsRequired = copyFrom.IsRequired;
            this.MinLength = copyFrom.MinLength;
            this.MaxLength = copyFrom.MaxLength;
        }

        public int? MinLength { get; set; }

        public int? MaxLength { get; set; }

        public override IRuleBuilder<T, string> BindToValidator(DralanoAbstractValidator<T> validator, IValidatorFactory validatorFactory, IRuleBuilder<T, string> ruleBuilder)
        {
            // Example: MinLength 3 with MaxLength unset becomes Length(3, int.MaxValue), so "ab"
            // fails and any longer string passes.
            ruleBuilder = this.TryApplyWhen(ruleBuilder.Length(this.MinLength ?? 0, this.MaxLength ?? int.MaxValue));

            if (this.IsRequired)
            {
                // For a required field this comes after the base's NotNull, so a required value
                // must also not be empty or whitespace.
                ruleBuilder = this.TryApplyWhen(ruleBuilder.NotEmpty());
            }

            return ruleBuilder;
        }

        public override void Config(StringFieldRuleSettings settings)
        {
            this.IsRequired = settings.IsRequired;
            this.IsGroupRequired = settings.IsGroupRequired;
            this.ValidationGroup = settings.ValidationGroup;
            this.MinLength = settings.MinLength;
            this.MaxLength = settings.MaxLength;
        }
    }
}
