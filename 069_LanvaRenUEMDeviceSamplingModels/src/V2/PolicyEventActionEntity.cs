using System;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// Event action state reported by the device; the list sample hashes all four members in
    /// declaration order.
    /// </summary>
    [Serializable]
    [Newtonsoft.Json.JsonObject(ItemNullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    public class PolicyEventActionEntity
    {
        /// <summary>
        /// Current Device status for the specified Event action
        /// </summary>
        [JsonConverter(typeof(NumberConverter<short>))]
        public short EventActionDeviceStatusId { get; set; }

        /// <summary>
        /// Identifier that refers to the event action
        /// </summary>
        [JsonConverter(typeof(NumberConverter<long>))]
        public long EventActionId { get; set; }

        /// <summary>
        /// Event action version installed
        /// </summary>
        [JsonConverter(typeof(NumberConverter<short>))]
        public short VersionInstalled { get; set; }

        /// <summary>
        /// UUID for the Event action associated this Policy Event Action
        /// </summary>
        public Guid Uuid { get; set; }
    }
}
