using LanvaRen.UEM.WorkflowEngine;
using Newtonsoft.Json;
using System;

namespace EvviNo.Hub.Win32Agent.Workflow.Entities
{
    public class WorkflowEvent
    {
        /// <summary>
        /// Represents the type of event that refrence to the interval or trigger that has triggered the workflow
        /// </summary>
        [JsonProperty("event_type")]
        public WorkflowEventType EventType { get; set; }

        /// <summary>
        /// Represents the workflow uuid that needs to be executed.
        /// </summary>
        [JsonProperty("workflow_uuid")] 
        public Guid WorkflowUuid { get; set; } = Guid.Empty;

        /// <summary>
        /// Note that this identifier is expected to map to DS's context identifier
        /// as the workflow engine will create sub context.
        /// </summary>
        [JsonProperty("context_identifier")] 
        public Guid ContextIdentifier { get; set; } = Guid.Empty;

        /// <summary>
        /// Note that this identifier is expected to map to DS's correlation id
        /// as the workflow engine uuid and correlation_id are going to be
        /// same.
        /// </summary>
        [JsonProperty("correlation_id")] 
        public Guid CorrelationId { get; set; } = Guid.Empty;

        [JsonProperty("workflow_status")] 
        public LanvaRen.UEM.WorkflowEngine.WorkflowStatus WorkflowStatus { get; set; }
    }
}
