/*
 * Body of one sync call for a customer: the sync mode, a batch number and batch count, a sync
 * token, and the list of override items.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using LanvaRen.UEM.DesiredStateManagement.Extensions;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.OverrideSync
{
    public class OverrideSyncRequest
    {
        [JsonPropertyName("customer_uuid")]
        public System.Guid CustomerUuid { get; set; }

        [JsonPropertyName("sync_mode")]
        public OverrideSyncMode SyncMode { get; set; }

        /// <summary>
        /// Both batch fields go through NumberConverter&lt;int&gt;, as do the counts in
        /// OverrideSyncResponse.
        /// </summary>
        [JsonPropertyName("batch_no")]
        [JsonConverter(typeof(NumberConverter<int>))]
        public int BatchNo { get; set; }

        [JsonPropertyName("batch_count")]
        [JsonConverter(typeof(NumberConverter<int>))]
        public int BatchCount { get; set; }

        [JsonPropertyName("sync_token")]
        public string SyncToken { get; set; }

        /// <summary>
        /// Stays null when the JSON omits the overrides array.
        /// </summary>
        [JsonPropertyName("overrides")]
        public List<OverrideSyncItem> Overrides { get; set; }
    }
}
