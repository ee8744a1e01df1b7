namespace LanvaRen.UEM.DeviceSampling.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using LanvaRen.UEM.Extensions.Json;
    using System.Text.Json.Serialization;

    /// <summary>
    /// Describes possible product compliance statuses
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<ProductComplianceStatus>))]
    public enum ProductComplianceStatus
    {
        /// <summary>
        /// Non Compliant
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "NON_COMPLIANT")]
        NonCompliant = 0,
        /// <summary>
        /// Non Compliant Pending
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "NON_COMPLIANT_PENDING")]
        NonCompliantPending = 1,
        /// <summary>
        /// Compliant
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "COMPLIANT")]
        Compliant = 2,
        /// <summary>
        /// Non Compliant Failed
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "NON_COMPLIANT_FAILED")]
        NonCompliantFailed = 3,
        /// <summary>
        /// Non Compliant In Progress
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "NON_COMPLIANT_IN_PROGRESS")]
        NonCompliantInProgress = 4,
        /// <summary>
        /// Non Compliant Timed Out
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "NON_COMPLIANT_TIMED_OUT")]
        NonCompliantTimedOut = 5,
        /// <summary>
        /// Non Compliant Must Push
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "NON_COMPLIANT_MUST_PUSH")]
        NonCompliantMustPush = 6,
        /// <summary>
        /// Non Compliant Dependent
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "NON_COMPLIANT_DEPENDENT")]
        NonCompliantDependent = 7,
        /// <summary>
        /// Non Compliant Out Rank
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "NON_COMPLIANT_OUT_RANK")]
        NonCompliantOutRank = 8,
        /// <summary>
        /// Undetermined Offline
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "UNDETERMINED_OFFLINE")]
        UndeterminedOffline = 9,
        /// <summary>
        /// Product Not Active
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "PRODUCT_NOT_ACTIVE")]
        ProductNotActive = 10,
        /// <summary>
        /// Product Not Exclusive
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "PRODUCT_NOT_EXCLUSIVE")]
        ProductNotExclusive = 11,
        /// <summary>
        /// Product Not Applicable
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "PRODUCT_NOT_APPLICABLE")]
        ProductNotApplicable = 12,
        /// <summary>
        /// Deleted
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "DELETED")]
        Deleted = 13,
    }
}
