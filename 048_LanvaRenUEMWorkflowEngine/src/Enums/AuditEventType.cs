/*
 * Audit entry kinds; Unknown is 0, the value of an unset field.
 */
namespace LanvaRen.UEM.WorkflowEngine.Enums
{
    public enum AuditEventType
    {
        Unknown,
        Workflow,
        WorkflowStep
    }
}
