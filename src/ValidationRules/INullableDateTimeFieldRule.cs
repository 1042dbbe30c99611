/*
 * Field rule for nullable DateTime values, with bounds shaped like the DateTime rule's.
 */
using System;

namespace AppService.Frameworks.Validation.ValidationRules
{
	public interface INullableDateTimeFieldRule : IFieldRule
	{
		DateTime? Minimum { get; }

		DateTime? Maximum { get; }
	}
}
