/*
 * Active or Inactive; Active is 0, so an unset Status reads as Active.
 */
namespace LanvaRen.UEM.WorkflowEngine.Entity
{
    public enum TriggerMessageStatus
    {
        Active,

        Inactive
    }
}
