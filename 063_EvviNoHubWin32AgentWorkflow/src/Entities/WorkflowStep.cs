/*
 * The JSON shape of one step in a workflow status report. It holds the step name, status and
 * reason as free strings, the time of the last status change, and an engine-provided StatusInfo.
 */
using LanvaRen.UEM.WorkflowEngine.Models;
using Newtonsoft.Json;
using System;

namespace EvviNo.Hub.Win32Agent.Workflow.Entities
{
    public class WorkflowStep
    {
        [JsonProperty("step_name")]
        public string StepName { get; set; }
        [JsonProperty("status")]
        public string Status { get; set; }
        [JsonProperty("reason")]
        public string Reason { get; set; }
        [JsonProperty("status_updated_on")]
        public DateTime LastModifiedOn { get; set; }
        [JsonProperty("status_info")]
        public StatusInfo StatusInfo { get; set; }
    }
}
