/*
 * Describes the JSON reply to a bulk targeted system update request: total, accepted and failed
 * counts, details for each accepted update, and one Fault per rejected item.
 */
using LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvviNo.Hub.Win32Agent.Business.Requests.TargetedSystemUpdates
{
    public class BulkTargetedSystemUpdateResponseV1Model
    {
        [JsonProperty(PropertyName = "total_count")]
        public int TotalCount { get; set; }

        [JsonProperty(PropertyName = "accepted_count")]
        public int AcceptedCount { get; set; }

        [JsonProperty(PropertyName = "failed_count")]
        public int FailedCount { get; set; }

        [JsonProperty(PropertyName = "accepted")]
        public List<TargetedSystemUpdateDetails> Accepted { get; set; }

        [JsonProperty(PropertyName = "faults")]
        public List<Fault> Faults { get; set; }
    }
    
    /// <summary>
    /// Echoes the request item that failed together with a numeric error code and a message, so a
    /// caller can match each failure to what it sent.
    /// </summary>
    public class Fault
    {
        [JsonProperty(PropertyName = "request_item")]
        public TargetedSystemUpdateQueryInfo RequestItem { get; set; }

        [JsonProperty(PropertyName = "error_code")]
        public int ErrorCode { get; set; }

        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }
    }
}
