using System;

using LanvaRen.UEM.WorkflowEngine.Entity;
using Newtonsoft.Json.Linq;

namespace LanvaRen.UEM.WorkflowEngine
{
    public class DeviceWorkflowStep
    {
        /// <summary>
        /// Gets or sets the device uuid
        /// </summary>
        public Guid DeviceUuid { get; set; }

        /// <summary>
        /// Gets or sets the step uuid
        /// </summary>
        public Guid StepUuid { get; set; }

        /// <summary>
        /// Gets or sets the workflow uuid
        /// </summary>
        public Guid WorkflowUuid { get; set; }

        /// <summary>
        /// Gets or sets the status
        /// </summary>
        public WorkflowStepStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the last updated date
        /// </summary>
        public DateTime LastModifiedOn { get; set; }

        /// <summary>
        /// Gets or sets the retry information from the configuration file.
        /// </summary>
        public Retry AttemptedRetryPlan { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not the results of this step are a caught error.
        /// </summary>
        public bool IsErrorCaught { get; set; }

        /// <summary>
        /// Gets or sets the module input
        /// </summary>
        public JToken Input { get; set; }

        /// <summary>
        /// Gets or sets the module output
        /// </summary>
        public JToken Output { get; set; }

        /// <summary>
        /// Gets or sets the module execution errors
        /// </summary>
        public Enums.ExecutionErrorCode ExecutionErrorCode { get; set; }

        /// <summary>
        /// Gets or sets the Execution Info (Payload stored from execution call)
        /// </summary>
        public StepExecutionInfo StepExecutionInfo { get; set; }

        /// <summary>
        /// Gets or sets next step uuid
        /// </summary>
        public Guid? NextStepUuid { get; set; }

        /// <summary>
        /// Gets or sets the attempted date
        /// </summary>
        public DateTime ReportedAt { get; set; }
    }
}
