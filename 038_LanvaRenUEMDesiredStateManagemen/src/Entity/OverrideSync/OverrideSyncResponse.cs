/*
 * Reply to a sync call: a sync token, total, accepted and failed counts, and a list of
 * per-override faults.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using LanvaRen.UEM.DesiredStateManagement.Extensions;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.OverrideSync
{
    public class OverrideSyncResponse
    {
        /// <summary>
        /// Uses the same JSON name as OverrideSyncRequest.SyncToken.
        /// </summary>
        [JsonPropertyName("sync_token")]
        public string SyncToken { get; set; }

        [JsonPropertyName("total_count")]
        [JsonConverter(typeof(NumberConverter<int>))]
        public int TotalCount { get; set; }

        [JsonPropertyName("accepted_count")]
        [JsonConverter(typeof(NumberConverter<int>))]
        public int AcceptedCount { get; set; }

        [JsonPropertyName("failed_count")]
        [JsonConverter(typeof(NumberConverter<int>))]
        public int FailedCount { get; set; }

        /// <summary>
        /// Nothing here ties FailedCount to the number of entries in Faults; take each as sent.
        /// </summary>
        [JsonPropertyName("faults")]
        public List<OverrideSyncFault> Faults { get; set; }
    }
}
