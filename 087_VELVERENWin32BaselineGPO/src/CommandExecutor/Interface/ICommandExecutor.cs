using VELVEREN.Win32.BaselineGPO.Model;

namespace VELVEREN.Win32.BaselineGPO.CommandExecutor.Interface
{
    /// <summary>
    /// Defines the contract for executing commands related to baseline management.
    /// </summary>
    public interface ICommandExecutor
    {
        /// <summary>
        /// Applies a baseline's policies using the given metadata. The result tells "already
        /// applied" apart from a fresh success, and also reports failure.
        /// </summary>
        BaselineAppliedStatus ApplyPolicies(PayloadResult baseline, Metadata metadata);

        /// <summary>
        /// Restores all existing policies 
        /// </summary>
        /// <param name="hasActiveUserSession">Indicates if there is an active user session</param>
        /// <param name="restoreOnlyUserPolicies">Indicates if only user policies should be restored</param>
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
        bool RestoreIntermediateBackUp(PayloadResult baseline);

        /// <summary>
        /// Cleans up the temporary folders created for baseline processing.
        /// </summary>
        /// <param name="baseline">The baseline settings.</param>
        void CleanUpFolders(PayloadResult baseline);
    }
}
