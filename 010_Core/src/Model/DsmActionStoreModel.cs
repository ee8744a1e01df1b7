/*
 * Stored DSM action keyed by a long Id. It records the action, device, resource, user and tenant
 * it concerns, with target, status, resource type, version, source or sources, policy and metadata
 * as strings, plus its creation and last modification times.
 */
using System;
using LiteDB;

namespace Core.Model
{
    public class DsmActionStoreModel
    {
        [BsonId]
        public long Id { get; set; }

        public string ActionType { get; set; }

        public string ActionUuid { get; set; }

        public string DeviceUuid { get; set; }

        public string ResourceUuid { get; set; }

        public string UserUuid { get; set; }

        public string Target { get; set; }

        public string Status { get; set; }

        public string ResourceType { get; set; }

        public string Version { get; set; }

        public string Source { get; set; }

        public string Sources { get; set; }

        public string Policy { get; set; }

        public string Metadata { get; set; }

        public DateTime CreatedOn { get; set; }

        public DateTime LastModifiedOn { get; set; }
        public string TenantUuid { get; set; }
    }
}
