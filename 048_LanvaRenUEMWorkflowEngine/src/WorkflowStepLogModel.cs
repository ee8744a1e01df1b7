/*
 * Holds one step's execution logs for a workflow run, keyed by workflow, step and execution
 * identifiers, with generated and last-sent timestamps.
 */
namespace LanvaRen.UEM.WorkflowEngine
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
    public class WorkflowStepLogModel
    {
        public Guid WorkflowUuid { get; set; }

        public Guid StepUuid { get; set; }

        public Guid ExecutionId { get; set; }

        public string ExecutionLogs { get; set; }

        public DateTime Generated { get; set; }

        public DateTime LastSent { get; set; }
    }
}
