/*
 * Declares a model's field rules, both untyped and typed by the model, and a lookup of one rule by
 * a property expression.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using AppService.Frameworks.Validation.ValidationRules;
using cyviRix.Framework.Extensions;

namespace AppService.Frameworks.Validation.ModelMetadata
{
    public interface IModelMetadata
    {
        IEnumerable<IFieldRule> Fields { get; }
    }

    public interface IModelMetadata<T> : IModelMetadata
    {
        /// <summary>
        /// Hides the base Fields so that typed callers get FieldRule&lt;T&gt; items.
        /// </summary>
        new IEnumerable<FieldRule<T>> Fields { get; }
        IFieldRule FindRuleByProperty<TProp>(Expression<Func<T, TProp>> expr);
    }
}
