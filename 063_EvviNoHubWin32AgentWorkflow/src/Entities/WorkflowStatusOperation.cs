/*
 * Kind of change made to a workflow status: update or delete.
 */
namespace EvviNo.Hub.Win32Agent.Workflow.Entities
{
    public enum WorkflowStatusOperation
    {
        Update,
        Delete
    }
}
