/*
 * One choice condition, read and written through ChoiceRuleConverter, that nests through And and
 * Or lists of further rules and a single Not; the operator and the user-context flag are nullable,
 * so an absent value stays distinct from a default.
 */
using LanvaRen.UEM.WorkflowEngine.Enums;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LanvaRen.UEM.WorkflowEngine.Entity
{
    [JsonConverter(typeof(ChoiceRuleConverter))]
    public class ChoiceRule
    {
        public string Variable { get; set; }

        public object ComparisionValue { get; set; }

        public ComparisionOperatorType? ComparisionOperatorType { get; set; }

        public string Next { get; set; }

        public List<ChoiceRule> And { get; set; }

        public List<ChoiceRule> Or { get; set; }

        public Not Not { get; set; }

        public bool? EvaluateConditionEvenWithoutUserContext { get; set; }
    }
}
