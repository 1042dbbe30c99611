/*
 * Joins the error descriptions of a set of command results into one report, one description per
 * line.
 */
using AppService.Frameworks.Core.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AppService.Frameworks.Validation
{
    public static class CommandResultEnumerableExtensions
    {
        public static string GetErrors(this IEnumerable<CommandResult> results)
        {
            // Every result adds an entry whether it succeeded or not, and one with no errors adds
            // an empty line.
            var errors = results.GetEmptyIfNull().ExceptNulls().Select(x => x.GetErrorDescription());
            return string.Join(Environment.NewLine, errors);
        }
    }
}
