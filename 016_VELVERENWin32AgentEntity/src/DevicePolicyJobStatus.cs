/*
 * Job statuses are numbered from 1, so default(DevicePolicyJobStatus), which is 0, names no
 * member.
 */
namespace VELVEREN.Win32.Agent.Entity
{
    public enum DevicePolicyJobStatus
    {
        Completed = 1,
        Delivered = 2,
        Failed = 3,
        Detached = 4,
        Queued = 5,
        Deferred = 6,
        Started = 7,
        Deleted = 8,
        Waiting = 9,
        Cancelled = 10,
        Orphaned = 11
    }
}
