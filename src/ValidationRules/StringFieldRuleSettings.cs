/*
 * Settings read by StringFieldRule.Config, which copies each value onto the rule. A null MinLength
 * or MaxLength leaves that end of the length range open.
 */
namespace AppService.Frameworks.Validation.ValidationRules
{
    public class StringFieldRuleSettings
    {
        public bool IsRequired { get; set; }

        public bool IsGroupRequired { get; set; }

        public string ValidationGroup { get; set; }

        public int? MinLength { get; set; }

        public int? MaxLength { get; set; }
    }
}
