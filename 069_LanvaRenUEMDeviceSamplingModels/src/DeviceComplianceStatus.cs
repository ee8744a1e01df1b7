using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Compliance status of a device or of one compliance policy.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<DeviceComplianceStatus>))]
    public enum DeviceComplianceStatus
    {
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        [EnumMember(Value = "ALLOWED")]
        Allowed = 1,
        [EnumMember(Value = "BLOCKED")]
        Blocked = 2,
        [EnumMember(Value = "COMPLIANT")]
        Compliant = 3,
        [EnumMember(Value = "NON_COMPLIANT")]
        NonCompliant = 4,
        [EnumMember(Value = "NOT_APPLICABLE")]
        NotApplicable = 5,
        [EnumMember(Value = "NOT_AVAILABLE")]
        NotAvailable = 6,
        [EnumMember(Value = "PENDING_COMPLIANCE_CHECK")]
        PendingComplianceCheck = 7,
        [EnumMember(Value = "PENDING_COMPLIANCE_CHECK_FOR_A_POLICY")]
        PendingComplianceCheckForAPolicy = 8,
        [EnumMember(Value = "QUARANTINED")]
        Quarantined = 9,
        [EnumMember(Value = "REGISTRATION_ACTIVE")]
        RegistrationActive = 10,
        [EnumMember(Value = "REGISTRATION_EXPIRED")]
        RegistrationExpired = 11
    }
}
