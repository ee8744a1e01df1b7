using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using LanvaRen.UEM.DesiredStateManagement.Extensions;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.OverrideSync
{
    /// <summary>
    /// Operation to perform on an override in a bulk sync.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumMemberConverter<OverrideSyncOperation>))]
    public enum OverrideSyncOperation
    {
        /// <summary>
        /// Insert a new override or update an existing one.
        /// </summary>
        [EnumMember(Value = "UPSERT")]
        UPSERT,

        /// <summary>
        /// Delete an existing override.
        /// </summary>
        [EnumMember(Value = "DELETE")]
        DELETE,
    }
}
