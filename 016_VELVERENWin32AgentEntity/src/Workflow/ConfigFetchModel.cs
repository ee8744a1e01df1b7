/*
 * Reads the JSON triggers array into Triggers, which stays null when that field is absent.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace VELVEREN.Win32.Agent.Entity.Workflow
{
    public class ConfigFetchModel
    {
        [JsonProperty("triggers")]
        public IEnumerable<WorkflowTriggerResponseModel> Triggers { get; set; }
    }
}
