/*
 * Settings read by the Guid and nullable Guid rules' Config, which copy all three values onto the
 * rule.
 */
namespace AppService.Frameworks.Validation.ValidationRules
{
    public class GuidFieldRuleSettings
    {
        public bool IsRequired { get; set; }

        public bool IsGroupRequired { get; set; }

        public string ValidationGroup { get; set; }
    }
}
