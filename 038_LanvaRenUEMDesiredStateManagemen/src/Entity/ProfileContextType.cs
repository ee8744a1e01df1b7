/*
 * Profile context kinds numbered 0 to 11, each with an EnumMember string. An EnumMember-aware
 * serializer writes that string, so APPLEMDMV2USER becomes APPLE_MDM_V2_USER and CHROMEOSV2DEVICE
 * becomes CHROME_OS_V2_DEVICE.
 */
#pragma warning disable CS1591
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public enum ProfileContextType
    {
        [EnumMember(Value = "UNKNOWN")]
        UNKNOWN = 0,

        [EnumMember(Value = "USER")]
        USER = 1,

        [EnumMember(Value = "DEVICE")]
        DEVICE = 2,

        [EnumMember(Value = "APPLE_MDM_V2_USER")]
        APPLEMDMV2USER = 3,

        [EnumMember(Value = "APPLE_MDM_V2_DEVICE")]
        APPLEMDMV2DEVICE = 4,

        [EnumMember(Value = "ANDROID_FOR_WORK")]
        ANDROIDFORWORK = 5,
        
        /// <summary>
        /// USERANDDEVICE (6) is its own code, not USER | DEVICE; that OR gives 3, which is
        /// APPLEMDMV2USER.
        /// </summary>
        [EnumMember(Value = "USER_AND_DEVICE")]
        USERANDDEVICE = 6,

        [EnumMember(Value = "CHROME_OS")]
        CHROMEOS = 7,

        [EnumMember(Value = "CHROME_OS_V2_DEVICE")]
        CHROMEOSV2DEVICE = 8,

        [EnumMember(Value = "CHROME_OS_V2_USER")]
        CHROMEOSV2USER = 9,

        [EnumMember(Value = "ANDROID_MANAGEMENT_API")]
        ANDROIDMANAGEMENTAPI = 10,

        [EnumMember(Value = "APPLE_DDM_PROFILE_ASSET")]
        APPLEDDMPROFILEASSET = 11
    }
}
