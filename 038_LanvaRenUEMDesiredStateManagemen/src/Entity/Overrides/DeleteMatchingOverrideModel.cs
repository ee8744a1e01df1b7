/*
 * Identifies a device and user pair by their Guids only.
 */
using System;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.Overrides
{
    public class DeleteMatchingOverrideModel
    {
        public Guid DeviceUuid { get; set; }

        public Guid UserUuid { get; set; }
    }
}
