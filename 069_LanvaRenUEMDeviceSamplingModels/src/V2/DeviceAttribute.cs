/*
 * Base class for device attribute payloads, holding an optional set of property names to include
 * and a flag that is always true.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    [Newtonsoft.Json.JsonObject(ItemNullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    public abstract class DeviceAttribute : IDeviceAttribute
    {
        /// <summary>
        /// Left out of System.Text.Json output while null, and the Newtonsoft attribute on the
        /// class drops null members there too.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Set by JsonSerializer")]
        public HashSet<string> IncludeProperties { get; set; }

        /// <summary>
        /// Get-only with an initializer, so it is true on every instance.
        /// </summary>
        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool IgnoreNullProperties { get; } = true;
    }
}
