/*
 * Condition that adds an untyped list of adapter scenarios to the base condition fields.
 */
namespace VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions
{
    using System.Collections;

    public class AdapterTimeCondition : BaseCondition
    {
        public ArrayList AdapterScenarios { get; set; }
    }
}
