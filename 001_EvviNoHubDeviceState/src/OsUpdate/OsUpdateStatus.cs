/*
 * Holds the state of one OS update on a device as mapped from snake_case JSON, with its identity,
 * revision and status plus nested approval and install failure details.
 */
using Newtonsoft.Json;

namespace EvviNo.Hub.DeviceState.OsUpdate
{
    public class OsUpdateStatus
    {
        [JsonProperty("approval_details")]
        public ApprovalDetails ApprovalDetails { get; set; }

        [JsonProperty("install_failure_details")]
        public InstallFailureDetails InstallFailureDetails { get; set; }

        [JsonProperty("update_classification_guid")]
        public string UpdateClassificationGuid { get; set; }    
            
        [JsonProperty("update_identifier")]
        public string UpdateIdentifier { get; set; }

        /// <summary>
        /// This is a non-nullable int, so it is 0 when the JSON leaves the field out.
        /// </summary>
        [JsonProperty("update_revision_number")]
        public int UpdateRevisionNumber { get; set; }

        [JsonProperty("update_status")]
        public string UpdateStatus { get; set; }
    }
}
