namespace VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions
{
    //// Represents Condition type..
    public enum ConditionType
    {
        //// represents Install condition..
        Install = 0,

        //// represents Download conditions ..
        Download = 1,
        BePreCondition = 2,
        DetachCondition = 3,
        IntermediatePostCondition = 4,
    }
}
