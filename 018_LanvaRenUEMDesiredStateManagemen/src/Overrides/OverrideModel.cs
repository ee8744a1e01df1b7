/*
 * Describes one override on a resource: its source, policy, action, override type and status,
 * version, timestamps, target, tenant and string metadata.
 */
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Policy;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Overrides
{
    [ExcludeFromCodeCoverage]
    public class OverrideModel
    {
        public Guid ResourceUuid { get; set; }
        public ResourceType ResourceType { get; set; }
        public Source Source { get; set; }
        public ResourcePolicy Policy { get; set; }
        public string ActionType { get; set; }
        /// <summary>
        /// Status is nullable, so an override can carry no status at all, which is distinct from
        /// UNKNOWN.
        /// </summary>
        public OverrideStatus? Status { get; set; }
        public OverrideType OverrideType { get; set; }
        public string Version { get; set; }
        /// <summary>
        /// Both times are nullable DateTime, unlike the DateTimeOffset used for message timestamps.
        /// </summary>
        public DateTime? CreatedTime { get; set; }
        public DateTime? LastModifiedTime { get; set; }
        public string Target { get; set; }
        public Guid TenantUuid { get; set; }
        public IDictionary<string, string> MetaData { get; set; }
    }
}
