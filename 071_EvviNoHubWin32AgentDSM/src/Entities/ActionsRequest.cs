namespace EvviNo.Hub.Win32Agent.DSM.Entities
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// ActionRequest Entity
    /// </summary>
    public class ActionsRequest
    {
        /// <summary>
        /// Gets the Actions list
        /// </summary>
        [JsonProperty("actions_status")]
        public List<ActionStatusEntity> ActionStatuses { get; set; }
    }
}
