using LanvaRen.UEM.WorkflowEngine.Models;

namespace LanvaRen.UEM.WorkflowEngine.Entity
{
    /// <summary>
    /// A class which represents a workflow step execution info
    /// <seealso cref="StatusInfo"/>
    /// </summary>
    public class StepExecutionInfo
    {
        public StatusInfo StatusInfo { get; set; }

        public string ExecutionLogs { get; set; }
    }
}
