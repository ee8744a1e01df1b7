/*
 * Holds criteria for looking up admin actions by user, device, tenant, status, metadata hash,
 * action type text and active flag.
 */
using System;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions
{
    public class AdminActionQueryFilterModel
    {
        public Guid UserUuid { get; set; }
        public Guid DeviceUuid { get; set; }
        public Guid TenantUuid { get; set; }
        public string Status { get; set; }
        public string MetadataHash { get; set; }
        public string ActionType { get; set; }
        public bool IsActive { get; set; }
    }
}
