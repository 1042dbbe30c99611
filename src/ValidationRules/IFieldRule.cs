/*
 * Members shared by the typed field rules: a required flag, the field name, and a settable
 * validation group with its own required flag.
 */
using AppService.Frameworks.Validation.ModelMetadata;

namespace AppService.Frameworks.Validation.ValidationRules
{
	public interface IFieldRule
	{
		bool IsRequired { get; }

		bool IsGroupRequired { get; set; }

		string ValidationGroup { get; set; }

		string FieldName { get; }
	}
}
