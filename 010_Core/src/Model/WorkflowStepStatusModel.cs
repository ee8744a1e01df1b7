using System;
using LiteDB;
using Newtonsoft.Json;

namespace Core.Model
{
    /// <summary>
    /// Runtime status of one step, keyed by StepUuid.
    /// </summary>
    public class WorkflowStepStatusModel
    {
        /// <summary>
        /// As the key, it keeps one status per step whatever the context.
        /// </summary>
        [BsonId]
        public string StepUuid { get; set; }

        /// <summary>
        /// Context for the step. Ex: UserSID, DeviceSID
        /// </summary>
        public string ContextIdentifier { get; set; } 

        public string Status { get; set; }

        public DateTime LastModifiedOn { get; set; }

        public string Input { get; set; }

        public string Output { get; set; }

        public string ExecutionErrorCode { get; set; }

        /// <summary>
        /// True when a catch handled the error, so the ExecutionErrorCode need not end the
        /// workflow.
        /// </summary>
        public bool IsErrorCaught { get; set; }

        /// <summary>
        /// Serialized retry plan that was actually used.
        /// </summary>
        public string AttemptedRetryPlan { get; set; }

        public string StepStatusInfo { get; set; }

        /// <summary>
        /// Null when no next step was chosen.
        /// </summary>
        public Guid? NextStepUuid { get; set; }

        public DateTime ReportedAt { get; set; } // Not needed for agent localdb, but added due to cloud report usage
    }

    /// <summary>
    /// Used for status reporting that utilized Dto's to report step status.
    /// </summary>
    public class WorkflowStepStatusReportingModel
    {
        /// <summary>
        /// Guid form of the step id used for reporting, unlike the string key in the stored model.
        /// </summary>
        public Guid StepUuid { get; set; }

        public string StepName { get; set; }

        public string Status { get; set; }

        /// <summary>
        /// Structured details, with Reason as the free-text form.
        /// </summary>
        public StatusInfoModel StatusInfo { get; set; }

        public string Reason { get; set; }

        public DateTime LastModifiedOn { get; set; }

        public string NextStep { get; set; }

        public DateTime ReportedAt { get; set; }
    }
}
