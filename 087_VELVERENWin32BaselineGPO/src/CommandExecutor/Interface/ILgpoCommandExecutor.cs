using VELVEREN.Win32.BaselineGPO.Model;
using Core.Model;

namespace VELVEREN.Win32.BaselineGPO.CommandExecutor.Interface
{
    /// <summary>
    /// Defines the contract for executing Local Group Policy (LGPO) related operations.
    /// </summary>
    public interface ILgpoCommandExecutor
    {
        /// <summary>
        /// Checks if LGPO is required for a baseline request with support for previously applied hybrid baseline scenarios.
        /// </summary>
        /// <param name="baselines">The incoming baseline payloads.</param>
        /// <returns>True if LGPO is required considering both incoming and previously applied baselines; otherwise, false.</returns>
        bool IsLgpoRequiredForRequest(IEnumerable<PayloadResult> baselines);

        /// <summary>
        /// Checks if LGPO is required based on the provided baseline template type.
        /// This method determines if Local Group Policy mode is needed by checking both Legacy and Modern templates.
        /// </summary>
        /// <param name="baselineTemplateType">The baseline template type to check.</param>
        /// <returns>True if LGPO mode is required, false otherwise.</returns>
        bool IsLgpoRequired(Core.Model.BaselineTemplateType baselineTemplateType);

        /// <summary>
        /// Validates whether LGPO (Local Group Policy Object) is available and can be used.
        /// </summary>
        (bool Status, ErrorCodes? ErrorCode) ValidateLgpo(string lgpoPath);

        /// <summary>
        /// Backups existing LGPO settings to a destination folder.
        /// </summary>
        /// <param name="lgpoPath">Path of the LGPO tool.</param>
        /// <param name="destinationDirectory">Folder that receives the backup.</param>
        /// <returns>True if backup succeeds or if no LGPO is configured; otherwise, false.</returns>
        bool BackupLocalGroupPolicy(string lgpoPath, string destinationDirectory);

        /// <summary>
        /// Restores LGPO settings from the target folder if it exists.
        /// </summary>
        /// <param name="targetFolder">The target folder path containing LGPO settings to restore.</param>
        /// <param name="baselineConfig">Baseline configuration containing LGPO and policy details.</param>
        void RestoreLocalGroupPolicy(string targetFolder, BaselineConfiguration baselineConfig);

        /// <summary>
        /// Creates a master LGPO backup once during baseline handler startup.
        /// This preserves the original Local Group Policy state for complete restoration.
        /// </summary>
        /// <param name="isActiveUserSession">Indicates if there is an active user session</param>
        /// <returns>True if backup succeeds or if no LGPO operations are required; otherwise, false.</returns>
        Task<bool> CreateLgpoMasterBackupAsync(bool isActiveUserSession, bool skipLgpoValidation = false);

        /// <summary>
        /// Restores the master LGPO backup to restore Local Group Policy to its original state.
        /// This should be called when reverting baselines to ensure complete restoration.
        /// </summary>
        /// <param name="config">Baseline configuration containing policy paths.</param>
        void RestoreLgpoMasterBackup(BaselineConfiguration config);

        /// <summary>
        /// Applies LGPO baseline policies and imports them into the local group policy system.
        /// </summary>
        /// <param name="baselineFolder">The folder path containing the LGPO baseline files.</param>
        /// <param name="baselineConfig">Baseline configuration containing LGPO and policy details.</param>
        void ApplyLgpoBaseline(string baselineFolder, BaselineConfiguration baselineConfig);

        /// <summary>
        /// Converts an LGPO folder to only contain scoped files (User or Machine).
        /// Removes the registry.pol file and any non-scoped TXT files JUST BEFORE execution.
        /// This ensures that LGPO.exe only applies the specified scope and doesn't affect other scopes.
        /// </summary>
        /// <param name="targetDirectory">Directory containing the LGPO files (should be target policy folder)</param>
        /// <param name="isUserScoped">True to keep User files only, false to keep Machine files only</param>
        void ConvertToScopedOnlyLgpoFolder(string targetDirectory, bool isUserScoped);
    }
}
