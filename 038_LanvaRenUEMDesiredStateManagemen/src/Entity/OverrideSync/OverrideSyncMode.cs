using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using LanvaRen.UEM.DesiredStateManagement.Extensions;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.OverrideSync
{
    /// <summary>
    /// Mode for the bulk override sync operation.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumMemberConverter<OverrideSyncMode>))]
    public enum OverrideSyncMode
    {
        /// <summary>
        /// Replace all existing overrides with the provided list.
        /// Overrides not in the list are deleted.
        /// </summary>
        [EnumMember(Value = "FullSync")]
        FullSync,
        /// <summary>
        /// Add new overrides. Existing overrides for the same resource are updated.
        /// </summary>
        [EnumMember(Value = "DeltaSync")]
        DeltaSync
    }
}
