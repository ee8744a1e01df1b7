/*
 * Execution log text for one step of one workflow run, with the time the log was generated.
 */
using System;

namespace Core.Model.Workflow
{
    public class WorkflowStepLogModel
    {
        public Guid WorkflowUuid { get; set; }

        public Guid StepUuid { get; set; }

        public Guid ExecutionId { get; set; }

        public string ExecutionLogs { get; set; }

        public DateTime Generated { get; set; }
    }
}
