/*
 * Defines the JSON shape of a workflow status report: one workflow record with its identity,
 * status, operation and type, plus a list of per-step records. Both levels write LastModifiedOn as
 * status_updated_on and carry a separate reported_at timestamp.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LanvaRen.UEM.WorkflowEngine.Models
{
    public class WorkflowStatusReportingModel
    {
        [JsonProperty("workflow_uuid")]
        public string WorkflowUuid { get; set; }

        [JsonProperty("name")]
        public string WorkflowName { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("status_updated_on")]
        public DateTime LastModifiedOn { get; set; }

        [JsonProperty("steps")]
        public List<WorkflowStepStatusReportingModel> Steps { get; set; }

        /// <summary>
        /// At workflow level status_info is a plain string map, whereas each step uses the
        /// StatusInfo object with its code, execution id, message and data.
        /// </summary>
        [JsonProperty("status_info")]
        public Dictionary<string, string> StatusInfo { get; set; }

        [JsonProperty("operation")]
        public string Operation { get; set; }

        [JsonProperty("workflow_type")]
        public string WorkflowType { get; set; }

        [JsonProperty("reported_at")]
        public DateTime ReportedAt { get; set; }
    }

    public class WorkflowStepStatusReportingModel
    {
        /// <summary>
        /// StepUuid has no JsonProperty attribute, so unlike its siblings it is written under the
        /// serializer's default name rather than a snake_case one.
        /// </summary>
        public Guid StepUuid { get; set; }

        [JsonProperty("step_name")]
        public string StepName { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        /// <summary>
        /// A null StatusInfo is left out of the step JSON rather than written as null.
        /// </summary>
        [JsonProperty("status_info", NullValueHandling = NullValueHandling.Ignore)]
        public StatusInfo StatusInfo { get; set; }

        [JsonProperty("reason")]
        public string Reason { get; set; }

        [JsonProperty("status_updated_on")]
        public DateTime LastModifiedOn { get; set; }

        [JsonProperty("next_step")]
        public string NextStep { get; set; }

        [JsonProperty("reported_at")]
        public DateTime ReportedAt { get; set; }
    }
}
