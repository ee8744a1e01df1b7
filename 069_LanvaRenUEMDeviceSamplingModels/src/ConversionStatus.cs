using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// BitLocker conversion status of a drive, numbered like the drive detail protobuf message
    /// (ConversionStatusType), so EncryptionInProgress is 0.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<ConversionStatus>))]
    public enum ConversionStatus
    {
        [EnumMember(Value = "ENCRYPTION_IN_PROGRESS")]
        EncryptionInProgress = 0,
        [EnumMember(Value = "USED_SPACE_ONLY_ENCRYPTED")]
        UsedSpaceOnlyEncrypted = 1,
        [EnumMember(Value = "FULLY_ENCRYPTED")]
        FullyEncrypted = 2,
        [EnumMember(Value = "FULLY_DECRYPTED")]
        FullyDecrypted = 3,
        [EnumMember(Value = "DECRYPTION_IN_PROGRESS")]
        DecryptionInProgress = 4
    }
}
