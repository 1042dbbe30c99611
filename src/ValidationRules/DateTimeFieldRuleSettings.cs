/*
 * Settings bag read by the DateTime rules' Config; a null Minimum or Maximum here is replaced
 * there by the SqlDateTime limit.
 */
using System;

namespace AppService.Frameworks.Validation.ValidationRules
{
    public class DateTimeFieldRuleSettings
    {
        public bool IsRequired { get; set; }

        public bool IsGroupRequired { get; set; }

        public string ValidationGroup { get; set; }

        public DateTime? Minimum { get; set; }

        public DateTime? Maximum { get; set; }
    }
}
