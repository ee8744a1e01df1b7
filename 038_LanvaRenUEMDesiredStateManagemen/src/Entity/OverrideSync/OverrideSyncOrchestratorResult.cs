/*
 * Immutable outcome of a sync run; the constructor and every setter are private, so instances come
 * only from the three factory methods below.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Entity.OverrideSync
{
    public class OverrideSyncOrchestratorResult
    {
        private OverrideSyncOrchestratorResult() { }

        public bool IsSuccess { get; private set; }

        public string ErrorReason { get; private set; }

        public bool WasSkipped { get; private set; }

        internal string NewCheckpoint { get; private set; }

        /// <summary>
        /// Only this path sets NewCheckpoint, which stays internal so that only this assembly reads
        /// it.
        /// </summary>
        internal static OverrideSyncOrchestratorResult Success(string newCheckpoint) => new OverrideSyncOrchestratorResult
        {
            IsSuccess = true,
            NewCheckpoint = newCheckpoint
        };

        /// <summary>
        /// A skipped run also reports IsSuccess true with a null checkpoint, so callers must check
        /// WasSkipped to tell it from a completed run.
        /// </summary>
        internal static OverrideSyncOrchestratorResult Skipped() => new OverrideSyncOrchestratorResult
        {
            IsSuccess = true,
            WasSkipped = true
        };

        internal static OverrideSyncOrchestratorResult Failure(string reason) => new OverrideSyncOrchestratorResult
        {
            IsSuccess = false,
            ErrorReason = reason
        };
    }
}
