/*
 * Summarizes a flat bulk operation in which each fault stands for one failed item. FailedCount is
 * the number of faults and AcceptedCount is what remains.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Result
{
    using System;
    using System.Collections.Generic;

    public sealed class BulkResponse<T>
    {
        public BulkResponse(int totalCount, IReadOnlyList<BulkResponseFault<T>> faults)
        {
            this.Faults = faults ?? throw new ArgumentNullException(nameof(faults));
            this.TotalCount = totalCount;
            // Example: 5 items with 2 faults give AcceptedCount 3 and FailedCount 2.
            this.AcceptedCount = totalCount - faults.Count;
            this.FailedCount = faults.Count;
        }

        public int TotalCount { get; }
        public int AcceptedCount { get; }
        public int FailedCount { get; }
        public IReadOnlyList<BulkResponseFault<T>> Faults { get; }
    }
}
