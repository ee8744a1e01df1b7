/*
 * Names a value provider and a variable; Arguments starts as an empty list, not null, unless
 * reassigned.
 */
using System.Collections.Generic;

namespace LanvaRen.UEM.WorkflowEngine.Entity
{
    public class ChoiceRuleValueProviderInfo
    {
        public string ValueProviderName { get; set; }
        public string Variable { get; set; }
        public ICollection<string> Arguments { get; set; } = new List<string>();
    }
}
