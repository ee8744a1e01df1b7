/*
 * Parallel state holding its branches plus retry and catch lists, which map to the JSON names
 * Retry and Catch through JsonProperty.
 */
using LanvaRen.UEM.WorkflowEngine.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

namespace LanvaRen.UEM.WorkflowEngine.Entity
{
    public class Parallel : BaseState
    {
        public override StateType Type => StateType.Parallel;
        public List<Branch> Branches { get; set; }

        [JsonProperty("Retry")]
        public List<Retry> Retries { get; set; }

        [JsonProperty("Catch")]
        public List<Catch> Catches { get; set; }
    }
}
