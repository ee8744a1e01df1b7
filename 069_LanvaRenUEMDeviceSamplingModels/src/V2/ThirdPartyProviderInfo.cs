/*
 * Holds ThirdPartyProvider and ThirdPartyDeviceIdentifier as settable strings with no validation
 * or serializer attributes, so serialized keys match the property names.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    [SuppressMessage("Maintainability", "CA1506:Avoid excessive class coupling", Justification = "Wrapping entity classes")]
    public class ThirdPartyProviderInfo
    {
        public string ThirdPartyProvider { get; set; }
        public string ThirdPartyDeviceIdentifier { get; set; }
    }
}
