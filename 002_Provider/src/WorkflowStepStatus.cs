/*
 * Execution status of one workflow step under one context identifier. It holds the step's input,
 * output, reason, error code, whether the error was caught and the attempted retry plan as
 * strings, plus the time of the last change.
 */
using System;

namespace Provider
{
    public partial class WorkflowStepStatus
    {
        public string StepUuid { get; set; }
        public string ContextIdentifier { get; set; }
        public string Status { get; set; }
        public string Reason { get; set; }
        public System.DateTime LastModifiedOn { get; set; }
        public string Input { get; set; }
        public string Output { get; set; }
        public string ExecutionErrorCode { get; set; }
        public bool IsErrorCaught { get; set; }
        public string AttemptedRetryPlan { get; set; }

        /// <summary>
        /// Links back to the step, keyed by StepUuid.
        /// </summary>
        public virtual WorkflowStep WorkflowStep { get; set; }
    }
}
