/*
 * Common fields for the condition classes derived from it: name, description, condition kind,
 * condition type and a raw payload string.
 */
namespace VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions
{
    public class BaseCondition
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public ConditionsEnum Condition { get; set; }

        public string PayLoad { get; set; }

        public ConditionType ConditionType { get; set; }
    }
}
