using LanvaRen.UEM.WorkflowEngine.Entity;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LanvaRen.UEM.WorkflowEngine
{
    using System;

    /// <summary>
    /// Object to represent a single action or decision in the workflow, This corresponds to an entry in the Steps table.
    /// </summary>
    public class WorkflowStep
    {
        public Guid StepUuid { get; set; }

        public Guid WorkflowUuid { get; set; }

        public StateType Type { get; set; }

        public string StepName { get; set; }

        public string Resource { get; set; }

        public string Children { get; set; }

        public string Parameters { get; set; }

        public string Next { get; set; }

        public string Scope { get; set; }

        public bool End { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public TimeWindowPolicy TimeWindowPolicy { get; set; }

        [JsonProperty("Retry")]
        public List<Retry> Retries { get; set; }

        public List<Catch> Catches { get; set; }

        /// <summary>
        /// Gets or sets the maximum timeout to be used by the task while processing this step, in seconds.
        /// </summary>
        public int TimeoutSeconds { get; set; }

        /// <summary>
        /// Gets or sets the execution environment configured for this step.
        /// </summary>
        public ExecutionEnvironment ExecutionEnvironment { get; set; }
    }
}
