/*
 * Summarizes a bulk operation spread over devices. It takes the total item count and one fault
 * group per device, and derives the failed count by summing the inner faults of every group; the
 * accepted count is the rest.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Result
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class BulkDeviceResponse<T>
    {
        public BulkDeviceResponse(int totalCount, IReadOnlyList<BulkDeviceResponseFault<T>> faults)
        {
            // The null check runs before the Sum calls below, so a null list throws
            // ArgumentNullException and never a NullReferenceException.
            this.Faults = faults ?? throw new ArgumentNullException(nameof(faults));
            this.TotalCount = totalCount;
            // Example: totalCount 10, with two device groups holding 2 and 1 faults, gives
            // FailedCount 3 and AcceptedCount 7.
            this.AcceptedCount = totalCount - faults.Sum(bulkDeviceResponseFault => bulkDeviceResponseFault.Faults.Count);
            this.FailedCount = faults.Sum(bulkDeviceResponseFault => bulkDeviceResponseFault.Faults.Count);
        }

        public int TotalCount { get; }
        public int AcceptedCount { get; }
        public int FailedCount { get; }
        public IReadOnlyList<BulkDeviceResponseFault<T>> Faults { get; }
    }
}
