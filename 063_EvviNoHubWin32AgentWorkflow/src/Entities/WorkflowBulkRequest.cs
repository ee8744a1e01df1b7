using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace EvviNo.Hub.Win32Agent.Workflow.Entities
{
    /// <summary>
    /// The workflow status that needs to be updated for set of workflows.
    /// </summary>
    public class WorkflowBulkRequest
    {
        [JsonProperty("workflow_uuids")]
        public IEnumerable<Guid> WorkflowUuids { get; set; }

        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
    }
}
