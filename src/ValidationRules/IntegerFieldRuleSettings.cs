/*
 * Settings for an integer field: the required flags, a validation group name, and optional Minimum
 * and Maximum, which are null when not given.
 */
namespace AppService.Frameworks.Validation.ValidationRules
{
    public class IntegerFieldRuleSettings
    {
        public bool IsRequired { get; set; }

        public bool IsGroupRequired { get; set; }

        public string ValidationGroup { get; set; }

        public int? Minimum { get; set; }

        public int? Maximum { get; set; }
    }
}
