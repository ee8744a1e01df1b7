using VELVEREN.Win32.BaselineGPO.Model;

namespace VELVEREN.Win32.BaselineGPO.CommandExecutor.Interface
{
    /// <summary>
    /// Defines the contract for executing non-LGPO (Non-Local Group Policy Object) operations.
    /// </summary>
    public interface INonLgpoExecutor
    {
        /// <summary>
        /// Applies non-LGPO baseline files (backup/restore) using robocopy and policy handling.
        /// </summary>
        /// <param name="baseline">The baseline result containing policy paths.</param>
        /// <param name="isActiveUserSession">Indicates if there is an active user session.</param>
        /// <param name="onlyApplyUserSession">Indicates if only user session policies should be applied.</param>
        bool ApplyNonLgpo(PayloadResult baseline, bool isActiveUserSession, bool onlyApplyUserSession);

        /// <summary>
        /// Restores the original non-LGPO policies from backup.
        /// </summary>
        /// <param name="hasActiveUserSession">Indicates if there is an active user session.</param>
        /// <param name="restoreOnlyUserPolicies">Indicates if only user policies should be restored.</param>
        void RestorePolicies(bool hasActiveUserSession, bool restoreOnlyUserPolicies);

        /// <summary>
        /// Backs up existing policies 
        /// </summary>
        /// <returns>True if back up success else false</returns>
        bool BackupPolicies();

        /// <summary>
        /// Creates an intermediate back for the specified baseline
        /// </summary>
        /// <param name="baseline">Baseline settings</param>
        /// <returns>True if successfully created the backup else false</returns>
        bool CreateIntermediateBackUp(PayloadResult baseline);

        /// <summary>
        /// Restores the intermediate backup of a baseline
        /// </summary>
        /// <param name="baseline">Baseline settings</param>
        void RestoreIntermediateBackUp(PayloadResult baseline);

        /// <summary>
        /// Asynchronously clears the baseline, backup, and intermediate folders on disk.
        /// </summary>
        /// <param name="request">Chosen baseline Request</param>
        /// <returns>void</returns>
        Task ClearFoldersAsync(BaselineRequest request);
    }
}
