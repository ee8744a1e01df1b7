namespace EvviNo.Hub.Win32Agent.Workflow.Entities
{
    /// <summary>
    /// The update of workflow state for workflow agent to update the status.
    /// </summary>
    public class WorkflowSelectiveStatusRequest
    {
        public string WorkflowUuid { get; set; }
        public string Operation { get; set; }
    }    
}
