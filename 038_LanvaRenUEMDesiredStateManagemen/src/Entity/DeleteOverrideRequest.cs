/*
 * Names a device, and optionally a user, whose overrides are to be deleted.
 */
using System;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public class DeleteOverrideRequest
    {
        public Guid? UserUuid { get; set; }
        public Guid DeviceUuid { get; set; }
    }
}
