/*
 * Batch of script samples for one device, with a partial flag and current and previous transaction
 * guids, sent as JSON.
 */
namespace VELVEREN.Win32.Agent.Entity.Script
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    public class ScriptSampleEntity
    {
        [JsonProperty("device_uuid")]
        public string DeviceUuid { get; set; }

        [JsonProperty("is_partial")]
        public bool IsPartial { get; set; }

        /// <summary>
        /// Guid properties default to Guid.Empty when not set.
        /// </summary>
        [JsonProperty("current_transaction_id")]
        public Guid CurrentTransactionId { get; set; }

        [JsonProperty("previous_transaction_id")]
        public Guid PreviousTransactionId { get; set; }

        [JsonProperty("scripts")]
        public List<ScriptSample> ScriptSample { get; set; }
    }
}
