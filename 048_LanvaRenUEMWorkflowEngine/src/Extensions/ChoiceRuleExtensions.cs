using System;
using System.Linq;
using LanvaRen.UEM.WorkflowEngine.Entity;

namespace LanvaRen.UEM.WorkflowEngine.Extensions
{
    public static class ChoiceRuleExtensions
    {
        private const string ArnPrefix = "arn:";

        /// <summary>
        /// Reads a choice variable that names a value provider instead of a path in the device state:
        /// <c>arn:[segments:]ProviderName(argument,argument...)JsonPath</c>, e.g.
        /// <c>arn:Windows10.RegistryProvider(HKLM\SOFTWARE\App,Version)$.value</c>. As in a task's resource,
        /// the provider is the last ':' segment before the arguments; the path defaults to <c>$</c>.
        /// A plain JSONPath variable gives false.
        /// </summary>
        public static bool TryParseArnVariable(this ChoiceRule choiceRule, out ChoiceRuleValueProviderInfo providerInfo)
        {
            providerInfo = null;
            var variable = choiceRule?.Variable;
            if (string.IsNullOrWhiteSpace(variable) || !variable.StartsWith(ArnPrefix, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            var open = variable.IndexOf('(');
            var close = open < 0 ? -1 : variable.LastIndexOf(')');
            var name = (open < 0 ? variable : variable.Substring(0, open)).Split(':').Last().Trim();
            if (string.IsNullOrEmpty(name) || (open >= 0 && close < open))
            {
                return false;
            }

            providerInfo = new ChoiceRuleValueProviderInfo { ValueProviderName = name };
            if (open >= 0)
            {
                foreach (var argument in variable.Substring(open + 1, close - open - 1).Split(',').Select(a => a.Trim()).Where(a => a.Length > 0))
                {
                    providerInfo.Arguments.Add(argument);
                }
            }

            var path = open < 0 ? string.Empty : variable.Substring(close + 1).TrimStart(':').Trim();
            providerInfo.Variable = path.Length == 0 ? "$" : path;
            return true;
        }
    }
}
