/*
 * Carries only an action id, its integer status and an optional last-modified time.
 */
using System;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.Migration
{
    public class ActionStatusMigrationEntity
    {
        public Guid ActionUuid { get; set; }

        public int Status { get; set; }

        public DateTime? LastModifiedTime { get; set; }
    }
}
