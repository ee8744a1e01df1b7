/*
 * Wire shape of one override in a sync batch: the operation to apply plus the override's id, user
 * and device ids, resource, action, source, policy, metadata, version and timestamps, each bound
 * to a snake_case JSON name. The enum fields use JsonStringEnumMemberConverter and are nullable,
 * so a missing value stays null instead of becoming the enum's zero member.
 */
using System;
using System.Text.Json.Serialization;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Extensions;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.OverrideSync
{
    public class OverrideSyncItem
    {
        [JsonPropertyName("operation")]
        public OverrideSyncOperation Operation { get; set; }

        /// <summary>
        /// Uses the same NumberConverter&lt;long&gt; as OverrideSyncFault.OverrideId, so ids in
        /// items and faults are read and written the same way.
        /// </summary>
        [JsonPropertyName("override_id")]
        [JsonConverter(typeof(NumberConverter<long>))]
        public long OverrideId { get; set; }

        [JsonPropertyName("user_uuid")]
        public Guid UserUuid { get; set; }

        [JsonPropertyName("device_uuid")]
        public Guid DeviceUuid { get; set; }

        /// <summary>
        /// Nullable, while the user and device ids are plain Guids that stay Guid.Empty when
        /// absent.
        /// </summary>
        [JsonPropertyName("resource_uuid")]
        public Guid? ResourceUuid { get; set; }

        [JsonPropertyName("resource_type")]
        [JsonConverter(typeof(JsonStringEnumMemberConverter<ResourceType>))]
        public ResourceType? ResourceType { get; set; }

        [JsonPropertyName("action_type")]
        public string ActionType { get; set; }

        [JsonPropertyName("override_type")]
        [JsonConverter(typeof(JsonStringEnumMemberConverter<OverrideType>))]
        public OverrideType? OverrideType { get; set; }

        [JsonPropertyName("status")]
        [JsonConverter(typeof(JsonStringEnumMemberConverter<OverrideStatus>))]
        public OverrideStatus? Status { get; set; }

        [JsonPropertyName("source")]
        public string Source { get; set; }

        [JsonPropertyName("source_info")]
        public SourceInfo SourceInfo { get; set; }

        [JsonPropertyName("target")]
        public string Target { get; set; }

        [JsonPropertyName("policy")]
        public ResourcePolicy Policy { get; set; }

        /// <summary>
        /// Metadata is an opaque string here, whereas OverrideModel holds metadata as a dictionary.
        /// </summary>
        [JsonPropertyName("metadata")]
        public string Metadata { get; set; }

        [JsonPropertyName("version")]
        public string Version { get; set; }

        /// <summary>
        /// Both timestamps are nullable, so an item may omit them.
        /// </summary>
        [JsonPropertyName("created_time")]
        public DateTime? CreatedTime { get; set; }

        [JsonPropertyName("last_modified_time")]
        public DateTime? LastModifiedTime { get; set; }
    }
}
