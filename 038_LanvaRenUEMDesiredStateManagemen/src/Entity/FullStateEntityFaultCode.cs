using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using LanvaRen.UEM.DesiredStateManagement.Extensions;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Fault codes for fullstate entity get operations.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumMemberConverter<FullStateEntityFaultCode>))]
    public enum FullStateEntityFaultCode
    {
        /// <summary>
        /// Validation error (HTTP 422).
        /// </summary>
        [EnumMember(Value = "VALIDATION_ERROR")]
        ValidationError,

        /// <summary>
        /// Device not found (HTTP 404).
        /// </summary>
        [EnumMember(Value = "NOT_FOUND")]
        NotFound,

        /// <summary>
        /// Internal error (HTTP 500).
        /// </summary>
        [EnumMember(Value = "INTERNAL_ERROR")]
        InternalError,

        /// <summary>
        /// Invalid resource type for override ownership (HTTP 422).
        /// </summary>
        [EnumMember(Value = "INVALID_RESOURCE_TYPE")]
        InvalidResourceType
    }
}
