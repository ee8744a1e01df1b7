/*
 * In or Out of a time window, as used by TimeWindowPolicy.CheckType.
 */
namespace LanvaRen.UEM.WorkflowEngine.Entity
{
    public enum TimeWindowCheckType
    {
        In,
        Out
    }
}
