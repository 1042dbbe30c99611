/*
 * Base of every field rule. FieldRule<T> holds the flags common to all fields and the two-argument
 * BindToValidator entry point. The generic FieldRule<T, TField, TSettings> implements that entry
 * point: it starts a FluentValidation rule for Expression, adds NotNull when IsRequired, and hands
 * the builder to the type-specific overload that subclasses supply. The optional condition given
 * at construction is kept in _conditionFunc and attached to checks through TryApplyWhen.
 */
using System;
using System.Linq.Expressions;
using FluentValidation;
using cyviRix.Framework.Extensions;
using AppService.Frameworks.Validation.Validators;
using System.Runtime.Serialization;

namespace AppService.Frameworks.Validation.ValidationRules
{
    public abstract class FieldRule<T> : IFieldRule
    {
        public abstract string FieldName { get; }

        public abstract void BindToValidator(DralanoAbstractValidator<T> validator, IValidatorFactory validatorFactory);

        public bool IsRequired { get; set; }

        public bool IsGroupRequired { get; set; }

        public string ValidationGroup { get; set; }
    }

    public abstract class FieldRule<T, TField, TSettings> : FieldRule<T>
    {
        protected FieldRule(Expression<Func<T, TField>> expr, Func<T, bool> conditionFunc = null)
        {
            // A null expression is rejected at construction, so FieldName and BindToValidator can
            // rely on Expression being set.
            if (expr == null)
            {
                throw new ArgumentNullException(nameof(expr));
            }

            this.Expression = expr;
            this._conditionFunc = conditionFunc;
        }

        /// <summary>
        /// Excluded from data-contract serialization.
        /// </summary>
        [IgnoreDataMember]
        public Expression<Func<T, TField>> Expression { get; set; }

        public override string FieldName
        {
            get
            {
                return this.Expression.GetFullPropertyName();
            }
        }

        protected readonly Func<T, bool> _conditionFunc;

        public override void BindToValidator(DralanoAbstractValidator<T> validator, IValidatorFactory validatorFactory)
        {
            // The NotNull for required fields is added before the subclass checks. The builder
            // returned by the subclass overload is not used afterwards.
            IRuleBuilder<T, TField> ruleBuilder = validator.RuleFor(this.Expression);
            if (this.IsRequired)
            {
                ruleBuilder = this.TryApplyWhen(ruleBuilder.NotNull());
            }

            this.BindToValidator(validator, validatorFactory, ruleBuilder);
        }

        public abstract IRuleBuilder<T, TField> BindToValidator(DralanoAbstractValidator<T> validator, IValidatorFactory validatorFactory, IRuleBuilder<T, TField> ruleBuilder);

        public abstract void Config(TSettings settings);

        protected IRuleBuilder<T, TField> TryApplyWhen(IRuleBuilderOptions<T, TField> ruleBuilder)
        {
            if (this._conditionFunc != null)
            {
                return ruleBuilder.When(this._conditionFunc);
            }
            else
            {
                return ruleBuilder;
            }
        }
    }
}
