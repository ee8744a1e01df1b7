/*
 * Baseline installation states serialized by name through Newtonsoft's StringEnumConverter and,
 * via the JsonStringEnumMemberV2 alias, System.Text.Json's JsonStringEnumConverter<T>; the members
 * are upper case, so the wire names equal the member names, such as "PENDING_REBOOT".
 */
using System;
using System.Diagnostics.CodeAnalysis;

using LanvaRen.UEM.Extensions.Json;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using JsonStringEnumMemberV2Attribute = System.Text.Json.Serialization.JsonConverterAttribute;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    [JsonConverter(typeof(StringEnumConverter))]
    [JsonStringEnumMemberV2(typeof(System.Text.Json.Serialization.JsonStringEnumConverter<BaselineStatus>))]
    [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1602:EnumerationItemsMustBeDocumented", Justification = "New values should not be documented.")]
    [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification = "New values should not be documented.")]
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1300:ElementMustBeginWithUpperCaseLetter", Justification = "Value names need to stay in all caps for compatibility reasons.")]
    public enum BaselineStatus
    {
        NONE = 0,

        UNKNOWN,

        PENDING_INSTALL,

        FAILED_INSTALL,

        CONFIRMED_INSTALL,

        /// <summary>
        /// The explicit 7 skips 5 and 6, MISSING_HASH then takes 8, and PENDING_REBOOT is pinned to
        /// 10, so a numeric 5, 6 or 9 casts to an undefined value.
        /// </summary>
        CONFIRMED_REMOVAL = 7,

        MISSING_HASH,

        PENDING_REBOOT = 10
    }
}
