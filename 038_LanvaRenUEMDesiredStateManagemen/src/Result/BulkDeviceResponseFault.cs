/*
 * Groups the item-level faults of a bulk request under the device and user they came from.
 * BulkDeviceResponse counts each group's Faults to build its failed total.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Result
{
    using System;
    using System.Collections.Generic;

    public class BulkDeviceResponseFault<T>
    {
        public BulkDeviceResponseFault(Guid deviceUuid, Guid userUuid, IReadOnlyList<BulkResponseFault<T>> faults)
        {
            this.DeviceUuid = deviceUuid;
            this.UserUuid = userUuid;
            // A null list is rejected here, which lets BulkDeviceResponse read Faults.Count
            // without checking.
            this.Faults = faults ?? throw new ArgumentNullException(nameof(faults));
        }

        public Guid DeviceUuid { get; }
        public Guid UserUuid { get; }
        public IReadOnlyList<BulkResponseFault<T>> Faults { get; }
    }
}
