/*
 * Task state: a Resource, untyped Parameters, a timeout in seconds, and retry and catch lists
 * written as Retry and Catch.
 */
using LanvaRen.UEM.WorkflowEngine.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

namespace LanvaRen.UEM.WorkflowEngine.Entity
{
    public class Task : BaseState
    {
        public override StateType Type => StateType.Task;

        public string Resource { get; set; }

        public object Parameters { get; set; }

        public int TimeoutSeconds { get; set; }

        /// <summary>
        /// A null policy is left out of the JSON instead of being written as null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public TimeWindowPolicy TimeWindowPolicy { get; set; }

        [JsonProperty("Retry")]
        public List<Retry> Retries { get; set; }

        [JsonProperty("Catch")]
        public List<Catch> Catches { get; set; }

    }
}
