/*
 * A four-level compliance result with no EnumMember strings, so Newtonsoft's StringEnumConverter
 * and System.Text.Json's built-in JsonStringEnumConverter<T> both write the member names as
 * declared, e.g. "NotAvailable", which is 0 and therefore the default.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using LanvaRen.UEM.Extensions.Json;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using JsonStringEnumConverter = System.Text.Json.Serialization.JsonConverterAttribute;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    [JsonConverter(typeof(StringEnumConverter))]
    [JsonStringEnumConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter<BaselineComplianceStatus>))]
    public enum BaselineComplianceStatus
    {
        NotAvailable,

        NonCompliant,

        Intermediate,

        Compliant,
    }
}
