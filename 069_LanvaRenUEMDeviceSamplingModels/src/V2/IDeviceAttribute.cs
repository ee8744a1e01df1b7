/*
 * Declares a read-only IgnoreNullProperties flag and a settable set of property names called
 * IncludeProperties. For System.Text.Json, the flag is converted through BooleanConverter<bool>.
 */
using LanvaRen.UEM.Extensions.Json;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    public interface IDeviceAttribute
    {
        [JsonConverter(typeof(BooleanConverter<bool>))]
        bool IgnoreNullProperties { get; }
        HashSet<string> IncludeProperties { get; set; }
    }
}
