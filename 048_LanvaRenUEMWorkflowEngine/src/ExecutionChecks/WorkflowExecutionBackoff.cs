using System;

namespace LanvaRen.UEM.WorkflowEngine.ExecutionChecks;

/// <summary>
/// Shared gating and backoff constants for coordinated workflow execution attempts.
/// </summary>
public static class WorkflowExecutionBackoff
{
    /// <summary>
    /// Minimum wall-clock gap between consecutive coordinated dispatch attempts against the same device/workflow row.
    /// </summary>
    public static readonly TimeSpan PendingTriggerDispatchMinIntervalBetweenAttempts = TimeSpan.FromMinutes(1);

    /// <summary>
    /// After this many failed execution starts, new work assignments may treat the row as abandoned until operators reset counters.
    /// </summary>
    public const int PendingTriggerDispatchMaxFailedAttempts = 5;

    /// <summary>
    /// When backoff applies: due immediately if there has been no prior coordinated attempt, or enough elapsed time
    /// since the last attempt.
    /// </summary>
    public static bool IsPendingTriggerDispatchAttemptDue(
        int attemptCount,
        DateTime? lastAttemptAtUtc,
        DateTime utcNow)
    {
        if (attemptCount <= 0 || !lastAttemptAtUtc.HasValue)
        {
            return true;
        }

        return utcNow >= lastAttemptAtUtc.Value + PendingTriggerDispatchMinIntervalBetweenAttempts;
    }

    /// <summary>
    /// Returns whether a caller should stop retrying coordinated execution starts for this row after the current failure.
    /// </summary>
    public static bool ShouldAbandonPendingTriggerDispatch(int attemptCountAfterFailure)
    {
        return attemptCountAfterFailure >= PendingTriggerDispatchMaxFailedAttempts;
    }
}
