namespace EvviNo.Hub.Win32Agent.Workflow.Entities
{
    /// <summary>
    /// Represents Types of WorkflowEvents.
    /// </summary>
    public enum WorkflowEventType
    {
        None = 0,
        Sync,
        Delete,
        Progress,
        Error
    }
}
