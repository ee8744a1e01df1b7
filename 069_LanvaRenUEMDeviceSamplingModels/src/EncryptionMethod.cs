using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// BitLocker encryption method, in the numbering of Win32_EncryptableVolume.GetEncryptionMethod
    /// and the drive detail protobuf message (EncryptionMethodType).
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<EncryptionMethod>))]
    public enum EncryptionMethod
    {
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        [EnumMember(Value = "AES_128_WITH_DIFFUSER")]
        Aes128WithDiffuser = 1,
        [EnumMember(Value = "AES_256_WITH_DIFFUSER")]
        Aes256WithDiffuser = 2,
        [EnumMember(Value = "AES_128")]
        Aes128 = 3,
        [EnumMember(Value = "AES_256")]
        Aes256 = 4,
        [EnumMember(Value = "HARDWARE_ENCRYPTION")]
        HardwareEncryption = 5,
        [EnumMember(Value = "XTS_AES_128")]
        XtsAes128 = 6,
        [EnumMember(Value = "XTS_AES_256")]
        XtsAes256 = 7
    }
}
