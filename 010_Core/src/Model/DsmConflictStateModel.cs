/*
 * Conflict record for one user, device and tenant, naming the resource by type, identifier and
 * hierarchy node, with its conflict execution trail as a string.
 */
using System;
using LiteDB;

namespace Core.Model
{
    public class DsmConflictStateModel
    {
        public long Id { get; set; }

        public Guid UserUuid { get; set; }

        public Guid DeviceUuid { get; set; }

        public Guid TenantUuid { get; set; }

        public string ResourceType { get; set; }

        public string ResourceIdentifier { get; set; }

        public string ResourceHierarchyNode { get; set; }

        public string ConflictExecutionTrail { get; set; }
    }
}
