/*
 * Applies and reverts audit policy from CSV files by running auditpol through
 * baselineHelper.StartAuditPolProcess. ApplyPolicies restores a baseline's CSV file from its
 * "_CSV" folder. BackupPolicies takes a master backup into
 * Baseline\BaselineBackup\CSVBackup\audit.csv only when that folder does not exist yet, after
 * first moving files from an older CSVBackup folder into it. RestorePolicies restores that master
 * file. CreateIntermediateBackUp and RestoreIntermediateBackUp do the same with a per-baseline
 * "uuid_csvbackup" folder.
 */
namespace VELVEREN.Win32.BaselineGPO.CommandExecutor
{
    using System;
    using System.IO;
    using VELVEREN.Win32.BaselineGPO.CommandExecutor.Interface;
    using VELVEREN.Win32.BaselineGPO.Interface;
    using VELVEREN.Win32.BaselineGPO.Model;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using VELVEREN.Win32.Utilities.Wrapper.Abstract;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Command Executor class for Audit policies.
    /// </summary>
    public class CsvCommandExecutor : ICsvCommandExecutor
    {
        /// <summary>
        /// Passed to the helper as a bare file name with no directory.
        /// </summary>
        private const string AUDITPOL = "auditpol.exe";

        private readonly IHelper helper;

        private readonly IFileSystemWrapper fileSystemWrapper;

        private readonly IBaselineHelper baselineHelper;

        private readonly ILogger<CsvCommandExecutor> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="CsvCommandExecutor"/> class.
        /// </summary>
        /// <param name="fileSystemWrapper">fileSystemWrapper.</param>
        /// <param name="helper">helper.</param>
        /// <param name="baselineHelper">baselineHelper.</param>
        /// <param name="logger">logger.</param>
        public CsvCommandExecutor(IFileSystemWrapper fileSystemWrapper, IHelper helper, IBaselineHelper baselineHelper, ILogger<CsvCommandExecutor> logger)
        {
            this.fileSystemWrapper = fileSystemWrapper;
            this.helper = helper;
            this.baselineHelper = baselineHelper;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public BaselineAppliedStatus ApplyPolicies(PayloadResult baseline, Metadata metadata)
        {
            try
            {
                // Only a baseline that is not yet applied or that is marked for reapply is
                // processed; any other baseline returns AlreadyApplied.
                if (!baseline.BaselineAppliedStatus || baseline.ReapplyStatus)
                {
                    bool isApplied = true;
                    string baselineUemFolder = Path.Combine(this.helper.AgentBinaryPath, "Baseline", baseline.BaselineUuid + "_CSV");
                    // The quotes are stripped and a leading backslash is added. For example, a
                    // Name of "audit.csv" in quotes becomes \audit.csv, and a null Name leaves
                    // only the backslash.
                    string baselineCsvFile = "\\" + metadata.Name?.Replace("\"", string.Empty);
                    // For example, this gives /restore
                    // /file:"C:\Agent\Baseline\abc_CSV\audit.csv".
                    string arguments = string.Format("/restore /file:\"{0}{1}\"", baselineUemFolder, baselineCsvFile);
                    this.logger.LogDebug("Applying csv file");
                    this.logger.LogDebug("{Policy} {Arguments}", AUDITPOL, arguments);
                    isApplied = this.baselineHelper.StartAuditPolProcess(AUDITPOL, arguments);
                    this.logger.LogDebug("Result of applying csv polclies in the baseline: {Uuid} is {Result}", baseline.BaselineUuid, isApplied);
                    if (isApplied)
                    {
                        return BaselineAppliedStatus.SuccessfullyApplied;
                    }

                    return BaselineAppliedStatus.FailedToApply;
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to apply csv polclies in the baseline: {Uuid}", baseline.BaselineUuid);
                return BaselineAppliedStatus.FailedToApply;
            }

            return BaselineAppliedStatus.AlreadyApplied;
        }

        /// <inheritdoc/>
        public bool BackupPolicies()
        {
            // The current master backup location is under Baseline\BaselineBackup, and the older
            // location sits directly under AgentBinaryPath.
            var csvBackUpFolder = Path.Combine(this.helper.AgentBinaryPath, "Baseline", "BaselineBackup", "CSVBackup");
            var obsoleteCsvBackUpFolder = Path.Combine(this.helper.AgentBinaryPath, "CSVBackup");

            // Migration runs first, so an older backup that was moved in makes the folder exist
            // and no new master backup is taken.
            this.ReOrganizeBackUpFolder(obsoleteCsvBackUpFolder, csvBackUpFolder);

            bool isBackUpSuccessful = true;
            // The master backup is taken once. An existing folder returns true without checking
            // that audit.csv is inside it.
            if (!this.fileSystemWrapper.IsDirectoryExists(csvBackUpFolder))
            {
                this.logger.LogDebug("Starts taking the master backup of CSV policies.");
                this.fileSystemWrapper.CreateDirectory(csvBackUpFolder);
                isBackUpSuccessful = this.BackupRestoreCSV(true);
                if (!isBackUpSuccessful)
                {
                    // The folder is removed on failure so that the next call tries the backup
                    // again.
                    this.fileSystemWrapper.DeleteDirectory(csvBackUpFolder, true);
                }
            }

            return isBackUpSuccessful;
        }

        /// <inheritdoc/>
        public void RestorePolicies(bool hasActiveUserSession, bool restoreOnlyUserPolicies)
        {
            // Both parameters are ignored and the master file is always restored. The auditpol
            // result is discarded.
            this.BackupRestoreCSV(false);
        }

        /// <inheritdoc/>
        public void CleanUpFolders(PayloadResult baseline)
        {
            try
            {
                string baselinePath = Path.Combine(Path.Combine(this.helper.AgentBinaryPath, "Baseline"), baseline.BaselineUuid.ToString());
                // The baseline's CSV folder is deleted first and then the uuid folder. Errors are
                // logged and never thrown.
                string csvFolder = baselinePath + "_csv";
                if (this.fileSystemWrapper.IsDirectoryExists(csvFolder))
                {
                    this.fileSystemWrapper.DeleteDirectory(csvFolder, true);
                }

                if (this.fileSystemWrapper.IsDirectoryExists(baselinePath))
                {
                    this.fileSystemWrapper.DeleteDirectory(baselinePath, true);
                }
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Failed to clean up the audit policy folder");
            }
        }

        /// <inheritdoc/>
        public bool CreateIntermediateBackUp(PayloadResult baseline)
        {
            // For example, a uuid of abc gives C:\Agent\Baseline\abc_csvbackup\audit.csv.
            string intermediateDir = Path.Combine(this.helper.AgentBinaryPath, "Baseline", baseline.BaselineUuid.ToString() + "_csvbackup");
            string intermediateCsvFile = Path.Combine(intermediateDir, "audit.csv");

            // Applied baselines that are not marked for reapply skip the backup and report
            // success.
            if (!baseline.BaselineAppliedStatus || baseline.ReapplyStatus)
            {
                // Any earlier intermediate backup is deleted so that the snapshot reflects the
                // state right before this apply.
                if (this.fileSystemWrapper.IsDirectoryExists(intermediateDir))
                {
                    this.fileSystemWrapper.DeleteDirectory(intermediateDir, true);
                }

                this.fileSystemWrapper.CreateDirectory(intermediateDir);
                return this.CreateBackupRestoreCSV(true, intermediateCsvFile);
            }

            return true;
        }

        /// <inheritdoc/>
        public bool RestoreIntermediateBackUp(PayloadResult baseline)
        {
            string intermediateCsvFile = Path.Combine(Path.Combine(this.helper.AgentBinaryPath, "Baseline", baseline.BaselineUuid.ToString() + "_csvbackup"), "audit.csv");
            // Reads the file that CreateIntermediateBackUp wrote, without checking that it exists,
            // and returns auditpol's result.
            return this.CreateBackupRestoreCSV(false, intermediateCsvFile);
        }

        /// <summary>
        /// Backup and restore CSV policies.
        /// </summary>
        /// <param name="backup">Is Backup.</param>
        /// <returns>Boolean.</returns>
        private bool BackupRestoreCSV(bool backup)
        {
            // This is the file inside the folder that BackupPolicies creates.
            string backupFile = Path.Combine(new string[] { this.helper.AgentBinaryPath, "Baseline", "BaselineBackup", "CSVBackup", "audit.csv" });
            return this.CreateBackupRestoreCSV(backup, backupFile);
        }

        private bool CreateBackupRestoreCSV(bool backup, string backupFile)
        {
            try
            {
                // For example, a backup call gives /backup /file:"...\CSVBackup\audit.csv", and a
                // restore call uses /restore with the same path.
                string arguments = string.Format("/{0} /file:\"{1}\"", backup ? "backup" : "restore", backupFile);
                this.logger.LogDebug("Performing {action} for csv", backup ? "Backup" : "Restore");
                return this.baselineHelper.StartAuditPolProcess(AUDITPOL, arguments);
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Failed to {action} csv", backup ? "Backup" : "Restore");
                // Exceptions are turned into false, so callers see a failed backup or restore
                // rather than a throw.
                return false;
            }
        }

        /// <summary>
        /// Each file found in the older folder is copied into the current folder, overwriting files
        /// with the same name, and the older folder is then deleted. Later calls therefore skip
        /// this work.
        /// </summary>
        private void ReOrganizeBackUpFolder(string obsoleteCsvBackUpFolder, string csvBackUpFolder)
        {
            if (this.fileSystemWrapper.IsDirectoryExists(obsoleteCsvBackUpFolder))
            {
                if (!this.fileSystemWrapper.IsDirectoryExists(csvBackUpFolder))
                {
                    this.fileSystemWrapper.CreateDirectory(csvBackUpFolder);
                }

                var files = this.fileSystemWrapper.GetFiles(new DirectoryInfo(obsoleteCsvBackUpFolder));

                foreach (var file in files)
                {
                    var destFilePath = Path.Combine(csvBackUpFolder, file.Name);
                    this.fileSystemWrapper.CopyFile(file.FullName, destFilePath, true);
                }

                this.fileSystemWrapper.DeleteDirectory(obsoleteCsvBackUpFolder, true);
            }
        }
    }
}
