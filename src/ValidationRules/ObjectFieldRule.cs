/*
 * Validates a nested object property by running the validator the factory supplies for its type,
 * in a separate rule for the same expression. IsRequired is handled by the base's NotNull.
 * ElementMetadata is stored from settings and exposed untyped through IObjectFieldRule without
 * affecting binding. Settings come in a non-generic form holding the flags and a generic form that
 * adds metadata; the generic Config delegates to the non-generic one, then sets the metadata.
 */
using System;
using System.Linq.Expressions;
using FluentValidation;
using cyviRix.Framework.Extensions;
using AppService.Frameworks.Validation.Validators;
using AppService.Frameworks.Validation.ModelMetadata;

namespace AppService.Frameworks.Validation.ValidationRules
{
    public class ObjectFieldRule<T, TObject> : FieldRule<T, TObject, ObjectFieldRuleSettings<TObject>>, IObjectFieldRule
    {
        public ObjectFieldRule(Expression<Func<T, TObject>> expr, Func<T, bool> conditionFunc = null)
            : base(expr, conditionFunc)
        {
        }

        /// <summary>
        /// Copies IsRequired only; metadata and group settings are left unset.
        /// </summary>
        public ObjectFieldRule(Expression<Func<T, TObject>> expr, IObjectFieldRule copyFrom, Func<T, bool> conditionFunc = null)
            : base(expr, conditionFunc)
        {
            if (copyFrom == null)
            {
                throw new ArgumentNullException(nameof(copyFrom));
            }

            this.IsRequired = copyFrom.IsRequired;
        }

        IModelMetadata IObjectFieldRule.ElementMetadata
        {
            get
            {
                return ElementMetadata;
            }
        }

        public IModelMetadata<TObject> ElementMetadata { get; set; }

        public override IRuleBuilder<T, TObject> BindToValidator(DralanoAbstractValidator<T> validator, IValidatorFactory validatorFactory, IRuleBuilder<T, TObject> ruleBuilder)
        {
            // If the factory has no validator for TObject, the nested object goes unchecked. Like
            // every other check, this chain is gated by the condition.
            IValidator<TObject> objectValidator = validatorFactory.GetValidator<TObject>();
            if (objectValidator != null)
            {
                // This rule is separate from ruleBuilder, which is returned unchanged, so callers
                // of this overload see no nested-object check on it.
                this.TryApplyWhen(validator.RuleFor(this.Expression).SetValidator(objectValidator));
            }

            return ruleBuilder;
        }

        /// <summary>
        /// Public, so a caller holding only the non-generic settings can configure the flags
        /// without touching ElementMetadata.
        /// </summary>
        public void Config(ObjectFieldRuleSettings settings)
        {
            IsRequired = settings.IsRequired;
            IsGroupRequired = settings.IsGroupRequired;
            ValidationGroup = settings.ValidationGroup;
        }

        public override void Config(ObjectFieldRuleSettings<TObject> settings)
        {
            Config((ObjectFieldRuleSettings)settings);
            ElementMetadata = settings.ElementMetadata;
        }
    }

    public class ObjectFieldRuleSettings
    {
        public bool IsRequired { get; set; }

        public bool IsGroupRequired { get; set; }

        public string ValidationGroup { get; set; }
    }

    public class ObjectFieldRuleSettings<TObject> : ObjectFieldRuleSettings
    {
        public IModelMetadata<TObject> ElementMetadata { get; set; }
    }
}
