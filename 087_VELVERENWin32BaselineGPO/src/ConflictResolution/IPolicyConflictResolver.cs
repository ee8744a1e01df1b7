using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.BaselineGPO.AdmxProfile;
using VELVEREN.Win32.BaselineGPO.Model;

namespace VELVEREN.Win32.BaselineGPO.ConflictResolution
{
    /// <summary>
    /// Defines the contract for baseline policy conflict resolution and coordination.
    /// </summary>
    public interface IPolicyConflictResolver
    {
        /// <summary>
        /// Installs baselines by applying required policies in the correct order.
        /// This includes handling LGPO backups, reverting previous baselines, and applying new ones.
        /// </summary>
        /// <param name="baselineEntities">The baseline entities to install.</param>
        Task InstallBaselinesAsync(BaselineRequest baselineEntities);

        /// <summary>
        /// Uninstalls all currently applied baselines.
        /// This involves restoring policies and cleaning up resources.
        /// </summary>
        Task UninstallBaselinesAsync();

        /// <summary>
        /// Installs Admx Profiles.
        /// </summary>
        /// <returns>Execution results keyed by ProfileUuid, Each policy execution status can be checked for individual settings applicability</returns>
        Task<Dictionary<Guid, ExecutionResult>> InstallAdmxProfilesAsync(IEnumerable<AdmxDduiProfileEntity> profileEntities);

        /// <summary>
        /// Reinstalls all ADMX profiles by first uninstalling all existing profiles and then installing all profiles again.
        /// This method can be used to refresh ADMX profile installations or recover from corruption.
        /// </summary>
        Task ReinstallAllAdmxProfilesAsync();

        /// <summary>
        /// Uninstalls an ADMX profile by profileGroupId
        /// </summary>
        Task<ExecutionResult> UninstallAdmxProfileAsync(string profileGroupId);

        /// <summary>
        /// Uninstalls all ADMX profiles from the device
        /// </summary>
        Task<bool> UninstallAllAdmxProfilesAsync();

        /// <summary>
        /// Waits until the shared apply lock is acquired or the token cancels. threadId and context
        /// identify the caller.
        /// </summary>
        Task WaitForLockAsync(CancellationToken cancellationToken, int threadId, string context);
        /// <summary>
        /// lockAcquired says whether the matching WaitForLockAsync actually took the lock, so
        /// callers can call this from a finally block even when the wait did not finish.
        /// </summary>
        void ReleaseLock(bool lockAcquired, int threadId, string context);
    }

    /// <summary>
    /// Enum representing the order in which policies should be applied.
    /// </summary>
    public enum PolicyApplyOrder
    {
        /// <summary>
        /// Apply ADMX profiles first, then baselines.
        /// </summary>
        ProfilesFirst,

        /// <summary>
        /// Apply baselines first, then ADMX profiles.
        /// </summary>
        BaselinesFirst
    }
}
