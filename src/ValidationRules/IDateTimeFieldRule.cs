/*
 * Field rule for DateTime values, with nullable lower and upper bounds.
 */
using System;

namespace AppService.Frameworks.Validation.ValidationRules
{
	public interface IDateTimeFieldRule : IFieldRule
	{
		DateTime? Minimum { get; }

		DateTime? Maximum { get; }
	}
}
