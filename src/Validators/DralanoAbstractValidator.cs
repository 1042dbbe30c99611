/*
 * Validator that reads a model's field rules from a metadata repository and binds each one to
 * itself, once, just before the first validation runs. Validate and ValidateAsync share one flag
 * and one lock, so whichever runs first does the build and every later call skips it.
 */
using AppService.Frameworks.Validation.Repositories;
using FluentValidation;
using FluentValidation.Results;
using System;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace AppService.Frameworks.Validation.Validators
{
    /// <summary>
    /// Validator whose rules come from stored model metadata, added once on the first call to
    /// Validate or ValidateAsync rather than in the constructor.
    /// </summary>
    public class DralanoAbstractValidator<T> : AbstractValidator<T>
    {
        /// <summary>
        /// Source of the field metadata read during the one-time build.
        /// </summary>
        protected readonly IModelMetadataRepository ModelMetadataRepository;
        /// <summary>
        /// Handed to every field rule as it binds to this validator.
        /// </summary>
        protected readonly IValidatorFactory _validatorFactory;
        /// <summary>
        /// Set only after the build returns, so a build that throws leaves it false and the next
        /// call tries again.
        /// </summary>
        private bool _rulesBuilt;
        private readonly object _rulesLock = new object();

        public DralanoAbstractValidator(IModelMetadataRepository modelMetadataRepository, IValidatorFactory validatorFactory)
        {
            ModelMetadataRepository = modelMetadataRepository;
            _validatorFactory = validatorFactory;
        }

        public override FluentValidation.Results.ValidationResult Validate(ValidationContext<T> context)
        {
            // The check outside the lock avoids locking once the rules exist; the check inside
            // stops a thread that was waiting from binding every rule a second time.
            if (!_rulesBuilt)
            {
                lock (_rulesLock)
                {
                    if (!_rulesBuilt)
                    {
                        BuildRulesFromModelMetadata();
                        _rulesBuilt = true;
                    }
                }
            }

            return base.Validate(context);
        }

        /// <summary>
        /// The asynchronous path builds the rules the same way before running them.
        /// </summary>
        public override Task<FluentValidation.Results.ValidationResult> ValidateAsync(ValidationContext<T> context, CancellationToken cancellation = default)
        {
            // Same guarded build as Validate, so an async-first caller still gets the rules added
            // exactly once.
            if (!_rulesBuilt)
            {
                lock (_rulesLock)
                {
                    if (!_rulesBuilt)
                    {
                        BuildRulesFromModelMetadata();
                        _rulesBuilt = true;
                    }
                }
            }

            return base.ValidateAsync(context, cancellation);
        }

        public new IRuleBuilderInitial<T, TProperty> RuleFor<TProperty>(Expression<Func<T, TProperty>> expression)
        {
            return base.RuleFor(expression);
        }

        private void BuildRulesFromModelMetadata()
        {
            var rules = ModelMetadataRepository.GetModelMetadata<T>();
            // When the repository returns no metadata, no rules are added, yet the flag is still
            // set, so the repository is not asked again.
            if (rules != null)
            {
                foreach (var rule in rules.Fields)
                {
                    // Each field rule is bound in the order the metadata lists it.
                    rule.BindToValidator(this, _validatorFactory);
                }
            }
        }
    }
}
