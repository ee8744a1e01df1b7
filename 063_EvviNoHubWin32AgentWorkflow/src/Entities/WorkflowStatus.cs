/*
 * Maps a workflow's status report to and from JSON with snake_case names. It covers identity,
 * name, version, status, last change time, operation, workflow type and per-step entries. Status,
 * operation and type are plain strings, so any value is accepted here.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace EvviNo.Hub.Win32Agent.Workflow.Entities
{
    public class WorkflowStatus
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
        public List<WorkflowStep> Steps { get; set; }
        [JsonProperty("operation")]
        public string Operation { get; set; }
        [JsonProperty("workflow_type")]
        public string Type { get; set; }
    }
}
