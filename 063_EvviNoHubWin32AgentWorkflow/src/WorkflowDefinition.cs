using System;
using Newtonsoft.Json;

namespace EvviNo.Hub.Win32Agent.Workflow
{
    /// <summary>
    /// One workflow definition as the server's workflow query returns it; the payload is the definition
    /// the workflow engine registers.
    /// </summary>
    public class WorkflowDefinition
    {
        [JsonProperty("workflow_uuid")]
        public Guid WorkflowUuid { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("payload")]
        public string Payload { get; set; }
    }
}
