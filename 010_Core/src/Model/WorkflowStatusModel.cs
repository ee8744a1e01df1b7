using LiteDB;
using System;
using System.Collections.Generic;

namespace Core.Model
{
    /// <summary>
    /// Per-context status of one workflow.
    /// </summary>
    public class WorkflowStatusModel
    {
        public WorkflowStatusModel()
        {
            // Starts empty so callers can add steps without a null check.
            Steps = new List<WorkflowStepModel>();
        }

        /// <summary>
        /// As the key, it keeps one status row per workflow, not one per context.
        /// </summary>
        [BsonId]
        public string WorkflowUuid { get; set; }

        public string WorkflowName { get; set; }

        public string Version { get; set; }

        public string Status { get; set; }

        public string Type { get; set; }

        /// <summary>
        /// Updated on every change; ReportedAt marks when the status was last sent.
        /// </summary>
        public DateTime LastModifiedOn { get; set; }

        public DateTime ReportedAt { get; set; } //Not needed for agent localdb, but added due to cloud report usage

        public List<WorkflowStepModel> Steps { get; set; }

        public string ContextIdentifier { get; set; } // UserSID for User Context, DeviceSID for system context
    }

    /// <summary>
    /// Used for status reporting that utilized Dto's to report step status.
    /// </summary>
    public class WorkflowStatusReportingModel
    {
        /// <summary>
        /// Both collections start empty so a report never carries null.
        /// </summary>
        public WorkflowStatusReportingModel()
        {
            Steps = new List<WorkflowStepStatusReportingModel>();
            StatusInfo = new Dictionary<string, string>();
        }

        /// <summary>
        /// Keyed by workflow, so one report row is kept per workflow.
        /// </summary>
        [BsonId]
        public string WorkflowUuid { get; set; }

        public string WorkflowName { get; set; }

        public string Version { get; set; }

        public string Status { get; set; }

        public DateTime LastModifiedOn { get; set; }

        public List<WorkflowStepStatusReportingModel> Steps { get; set; }

        /// <summary>
        /// Extra status details as key and value pairs.
        /// </summary>
        public Dictionary<string, string> StatusInfo { get; set; }

        public string Operation { get; set; }

        public string WorkflowType { get; set; }

        public DateTime ReportedAt { get; set; }
    }
}
