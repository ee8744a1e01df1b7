using System;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// Product state reported under a policy; the list sample hashes its members in declaration
    /// order.
    /// </summary>
    [Serializable]
    [Newtonsoft.Json.JsonObject(ItemNullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    public class PolicyProductEntity
    {
        /// <summary>
        /// Identifies of the PolicyProduct
        /// </summary>
        [JsonConverter(typeof(NumberConverter<long>))]
        public long PolicyProductId { get; set; }
        /// <summary>
        /// Status in which MAC is for the next action required.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<short>))]
        public short Status { get; set; }
        /// <summary>
        /// Value which indicates the product's current version.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<short>))]
        public short Version { get; set; }
        /// <summary>
        /// UUID for the Product
        /// </summary>
        public Guid Uuid { get; set; }
    }
}
