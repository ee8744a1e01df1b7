/*
 * Defines the string-typed stored shape of an admin action, together with Actor, the JSON-named
 * record of who triggered it. AdminActionEntity keeps action type, metadata and audit as raw
 * strings, while AdminActionModel has matching fields typed as an enum, a dictionary and an
 * AuditContext.
 */
using System;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions
{
    public class Actor
    {
        [JsonPropertyName( "type" )]
        public string ActorType { get; set; }
        [JsonPropertyName( "admin_name" )]
        public string AdminName { get; set; }
        /// <summary>
        /// admin_uuid is a Guid, so a JSON value that is not a valid GUID fails to deserialize.
        /// </summary>
        [JsonPropertyName( "admin_uuid" )]
        public Guid AdminUuid { get; set; }
    }

    public sealed class AdminActionEntity
    {
        public long AdminActionId { get; set; }
        public Guid Uuid { get; set; }
        public Guid UserUuid { get; set; }
        public Guid DeviceUuid { get; set; }
        public Guid TenantUuid { get; set; }
        public string ActionType { get; set; }
        public string Metadata { get; set; }
        public string Status { get; set; }
        public DateTime LastModifiedTime { get; set; }
        /// <summary>
        /// StatusReasonDescription exists here but has no counterpart on AdminActionModel.
        /// </summary>
        public string StatusReason { get; set; }
        public string StatusReasonDescription { get; set; }
        public string Audit { get; set; }
        public bool IsActive { get; set; }
        public string MetadataHash { get; set; }
    }
}
