/*
 * A single negated comparison read through NotRuleConverter; unlike in ChoiceRule, its operator is
 * not nullable, so an unset one holds the enum's zero value.
 */
using LanvaRen.UEM.WorkflowEngine.Enums;
using Newtonsoft.Json;

namespace LanvaRen.UEM.WorkflowEngine.Entity
{
    [JsonConverter(typeof(NotRuleConverter))]
    public class Not
    {
        public string Variable { get; set; }

        public object ComparisionValue { get; set; }
        public ComparisionOperatorType ComparisionOperatorType { get; set; }
    }
}
