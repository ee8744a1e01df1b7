/*
 * Install states of a server feature, serialized as EnumMember strings such as "INSTALL_PENDING"
 * by Newtonsoft and through JsonStringEnumMemberConverter by System.Text.Json. The values run from
 * 0 to 5 with no gaps.
 */
using System;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.WindowsServerFeatures
{
    [Serializable]
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(LanvaRen.UEM.Extensions.Json.JsonStringEnumMemberConverter<WindowsServerFeatureInstallState>))]
    public enum WindowsServerFeatureInstallState
    {
        /// <summary>
        /// Available is 0, the default, and the type has no Unknown member. An unset field
        /// therefore reads as Available.
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "AVAILABLE")]
        Available = 0,
        [System.Runtime.Serialization.EnumMember(Value = "INSTALLED")]
        Installed = 1,
        [System.Runtime.Serialization.EnumMember(Value = "INSTALL_PENDING")]
        InstallPending = 2,
        [System.Runtime.Serialization.EnumMember(Value = "UNINSTALL_PENDING")]
        UninstallPending = 3,
        [System.Runtime.Serialization.EnumMember(Value = "REMOVED")]
        Removed = 4,
        [System.Runtime.Serialization.EnumMember(Value = "NOT_PRESENT")]
        NotPresent = 5
    }
}
