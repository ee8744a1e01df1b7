using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using System;

namespace LanvaRen.UEM.WorkflowEngine.Models
{
    /// <summary>
    /// Status response object returned to Dependency Executor along with step status taskstatus values.
    /// See TaskExecutionStatus for valid return values
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class StatusInfo
    {
        /// <summary>
        /// Optional execution result to represent a offline, block, find device commands
        /// These should be consumed by very few execution plugins and should be ignored by most.
        /// EX - 404 find device, 200 success
        /// </summary>
        [JsonProperty("code", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int Code { get; set; }

        /// <summary>
        /// Optional result uuid used to enrich response for correlation & metrics collection. Not used for execution status
        /// </summary>
        [JsonProperty("execution_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Guid ExecutionId { get; set; }

        /// <summary>
        /// Optional message passed in response from execution status
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Optional extra information for a step. This is logged for the devices outbox and visible on Exchange Status pages
        /// </summary>
        [JsonProperty("data", NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
    }
}
