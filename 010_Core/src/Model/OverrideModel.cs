/*
 * Override record for a resource on a device and user, keyed by a long Id. It carries resource and
 * action type, target, source and source info, policy, status, metadata, override type, version
 * and tenant. Its created and last modified times stay null until set.
 */
using System;
using LiteDB;

namespace Core.Model
{
    public class OverrideModel
    {
        public long Id { get; set; }

        public string UserUuid { get; set; }

        public string DeviceUuid { get; set; }

        public string ResourceUuid { get; set; }

        public string ResourceType { get; set; }

        public string ActionType { get; set; }

        public string Target { get; set; }

        public string Source { get; set; }

        public string SourceInfo { get; set; }

        public string Policy { get; set; }

        public string Status { get; set; }

        public string Metadata { get; set; }

        public string OverrideType { get; set; }

        public string Version { get; set; }

        public DateTime? CreatedTime { get; set; }

        public DateTime? LastModifiedTime { get; set; }

        public string TenantUuid { get; set; }
    }
}
