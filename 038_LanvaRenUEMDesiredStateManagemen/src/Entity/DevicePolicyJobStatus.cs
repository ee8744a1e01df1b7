/*
 * Job states numbered implicitly 0 to 13. NoJobs is 0, and inserting a member renumbers every
 * later one.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Job status
    /// </summary>
    public enum DevicePolicyJobStatus
    {
        NoJobs,
        Completed,
        Delivered,
        Failed,
        Detached,
        Queued,
        Deferred,
        Started,
        Deleted,
        Waiting,
        Cancelled,
        Orphaned,
        Installing,
        Paused
    }
}
