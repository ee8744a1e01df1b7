/*
 * Names a device, user and tenant plus a read-only collection of OverrideModel details whose
 * overrides are to be deleted.
 */
using System;
using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.Overrides
{
    public class DeleteOverridesByDetailsRequest
    {
        public Guid DeviceUuid { get; set; }

        public Guid UserUuid { get; set; }

        public Guid TenantUuid { get; set; }

        public IReadOnlyCollection<OverrideModel> OverrideDetails { get; set; }
    }
}
