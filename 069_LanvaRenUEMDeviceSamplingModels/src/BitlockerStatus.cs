using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Encryption status of a disk.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<BitlockerStatus>))]
    public enum BitlockerStatus
    {
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        [EnumMember(Value = "DECRYPTION_IN_PROGRESS")]
        DecryptionInProgress = 1,
        [EnumMember(Value = "ENCRYPTED")]
        Encrypted = 2,
        [EnumMember(Value = "ENCRYPTED_PARTIALLY_PROTECTED")]
        EncryptedPartiallyProtected = 3,
        [EnumMember(Value = "ENCRYPTION_IN_PROGRESS")]
        EncryptionInProgress = 4,
        [EnumMember(Value = "NOT_ENCRYPTED")]
        NotEncrypted = 5,
        [EnumMember(Value = "SUSPENDED")]
        Suspended = 6,
        [EnumMember(Value = "SUSPENDED_SCHEDULED")]
        SuspendedScheduled = 7,
        [EnumMember(Value = "DISABLED")]
        Disabled = 8,
        [EnumMember(Value = "PENDING")]
        Pending = 9,
        [EnumMember(Value = "ENABLED")]
        Enabled = 10,
        [EnumMember(Value = "DECRYPTION_RESTART_PENDING")]
        DecryptionRestartPending = 11,
        [EnumMember(Value = "ENCRYPTION_PAUSED")]
        EncryptionPaused = 12,
        [EnumMember(Value = "DECRYPTION_PAUSED")]
        DecryptionPaused = 13,
        [EnumMember(Value = "ENCRYPTED_WITH_INVALID_KEY")]
        EncryptedWithInvalidKey = 14
    }
}
