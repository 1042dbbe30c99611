/*
 * Validates a collection property. Unless empty collections are allowed it adds NotEmpty, and when
 * the factory supplies a validator for the element type it registers a second rule that runs that
 * validator on each element. The rule is configured from EnumerableFieldRuleSettings or by copying
 * IsRequired and AllowsEmpty from another IEnumerableFieldRule. ElementMetadata is stored from
 * settings and exposed untyped through the interface, but takes no part in binding.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using FluentValidation;
using AppService.Frameworks.Validation.Validators;
using AppService.Frameworks.Validation.ModelMetadata;

namespace AppService.Frameworks.Validation.ValidationRules
{
    public class EnumerableFieldRule<T, TEnumerable, TElement> : FieldRule<T, TEnumerable, EnumerableFieldRuleSettings<TElement>>, IEnumerableFieldRule where TEnumerable : IEnumerable<TElement>
    {
        public EnumerableFieldRule(Expression<Func<T, TEnumerable>> expr, Func<T, bool> conditionFunc = null)
            : base(expr, conditionFunc)
        {
        }

        /// <summary>
        /// Copies only IsRequired and AllowsEmpty; ElementMetadata and the group settings stay
        /// unset.
        /// </summary>
        public EnumerableFieldRule(Expression<Func<T, TEnumerable>> expr, IEnumerableFieldRule copyFrom, Func<T, bool> conditionFunc = null)
            : base(expr, conditionFunc)
        {
            if (copyFrom == null)
            {
                throw new ArgumentNullException(nameof(copyFrom));
            }

            this.IsRequired = copyFrom.IsRequired;
            this.AllowsEmpty = copyFrom.AllowsEmpty;
        }

        public bool AllowsEmpty { get; set; }

        IModelMetadata IEnumerableFieldRule.ElementMetadata
        {
            get
            {
                return this.ElementMetadata;
            }
        }

        public IModelMetadata<TElement> ElementMetadata { get; set; }

        public override IRuleBuilder<T, TEnumerable> BindToValidator(DralanoAbstractValidator<T> validator, IValidatorFactory validatorFactory, IRuleBuilder<T, TEnumerable> ruleBuilder)
        {
            if (!this.AllowsEmpty)
            {
                // With AllowsEmpty false, a null or zero-item collection fails here. The base may
                // already have added NotNull when IsRequired.
                ruleBuilder = this.TryApplyWhen(ruleBuilder.NotEmpty());
            }

            // If the factory has no validator for TElement, the elements themselves go unchecked.
            // The property is read as IEnumerable<TElement>, so a collection of any type, a struct
            // one included, gets its elements checked, under the same condition as the other checks.
            var elementValidator = validatorFactory.GetValidator<TElement>();
            if (elementValidator != null)
            {
                // Builds a new lambda whose body is the original property access converted to
                // IEnumerable<TElement>. It reuses the original parameters, so it reads the same
                // member of T.
                var elements = System.Linq.Expressions.Expression.Lambda<Func<T, IEnumerable<TElement>>>(
                    System.Linq.Expressions.Expression.Convert(this.Expression.Body, typeof(IEnumerable<TElement>)), this.Expression.Parameters);
                // This is a rule separate from ruleBuilder, so the builder returned below carries
                // only the field-level checks.
                var elementRule = validator.RuleFor(elements).ForEach(element => element.SetValidator(elementValidator));
                if (this._conditionFunc != null)
                {
                    elementRule.When(this._conditionFunc);
                }
            }

            return ruleBuilder;
        }

        public override void Config(EnumerableFieldRuleSettings<TElement> settings)
        {
            this.IsRequired = settings.IsRequired;
            this.IsGroupRequired = settings.IsGroupRequired;
            this.ValidationGroup = settings.ValidationGroup;
            this.AllowsEmpty = settings.AllowsEmpty;
            this.ElementMetadata = settings.ElementMetadata;
        }
    }

    public class EnumerableFieldRuleSettings<TElement>
    {
        public bool IsRequired { get; set; }

        public bool IsGroupRequired { get; set; }

        public string ValidationGroup { get; set; }

        public bool AllowsEmpty { get; set; }

        public IModelMetadata<TElement> ElementMetadata { get; set; }
    }
}
