/*
 * Applies and reverts security templates (INF files) with the Windows secedit tool through
 * baselineHelper.StartSecEditProcess. ApplyPolicies configures a baseline's INF file from its
 * "_inf" folder. Each backup exports the current settings and then generates a rollback template
 * from that export. The master backup lives in Baseline\BaselineBackUp\InfBackup and is taken only
 * when that folder is absent. Each per-baseline backup lives in "uuid_infbackup". A restore
 * configures the rollback template into the same database that an apply uses. When debug logging
 * is enabled, each secedit command gets a /log file under BaselineLogsPath.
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
    /// Command Executor class for Inf policies.
    /// </summary>
    public class InfCommandExecutor : IInfCommandExecutor
    {
        private readonly IHelper helper;

        private readonly IFileSystemWrapper fileSystemWrapper;

        private readonly IBaselineHelper baselineHelper;

        private readonly ILogger<InfCommandExecutor> logger;
        /// <summary>
        /// Passed to /DB as a bare file name, and shared by applies and restores.
        /// </summary>
        private readonly string seceditBackUpDb = "Secedit.sdb";
        /// <summary>
        /// Holds the exported current settings and is the input for rollback generation.
        /// </summary>
        private readonly string backupInf = "SeceditBackup.inf";
        /// <summary>
        /// The generated rollback template. ExecuteRestoreCommand configures from this file.
        /// </summary>
        private readonly string rollbackIni = "Rollback.inf";
        private readonly string backupFolder = string.Empty;
        private readonly string seceditExecutable = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="InfCommandExecutor"/> class.
        /// </summary>
        /// <param name="fileSystemWrapper">fileSystemWrapper.</param>
        /// <param name="helper">helper.</param>
        /// <param name="baselineHelper">baselineHelper.</param>
        /// <param name="logger">logger.</param>
        public InfCommandExecutor(IFileSystemWrapper fileSystemWrapper, IHelper helper, IBaselineHelper baselineHelper, ILogger<InfCommandExecutor> logger)
        {
            this.fileSystemWrapper = fileSystemWrapper;
            this.helper = helper;
            this.baselineHelper = baselineHelper;
            // For example, an AgentBinaryPath of C:\Agent gives
            // C:\Agent\Baseline\BaselineBackUp\InfBackup, the master backup folder.
            this.backupFolder = Path.Combine(this.helper.AgentBinaryPath, "Baseline", "BaselineBackUp", "InfBackup");
            // For example, a windir of C:\Windows gives C:\Windows\system32\SecEdit.exe.
            this.seceditExecutable = Environment.ExpandEnvironmentVariables("%windir%\\system32\\SecEdit.exe");
            this.logger = logger;
        }

        /// <inheritdoc/>
        public BaselineAppliedStatus ApplyPolicies(PayloadResult baseline, Metadata metadata)
        {
            try
            {
                // A null input returns a failure before the catch block, which reads baseline
                // fields.
                if (baseline == null || metadata == null)
                {
                    return BaselineAppliedStatus.FailedToApply;
                }

                // Only a baseline that is not yet applied or that is marked for reapply is
                // configured; any other baseline returns AlreadyApplied.
                if (!baseline.BaselineAppliedStatus || baseline.ReapplyStatus)
                {
                    bool isApplied = true;
                    string baselineUemFolder = Path.Combine(this.helper.AgentBinaryPath, "Baseline", baseline.BaselineUuid + "_inf");
                    // The quotes are stripped from the name. For example, a Name of "sec.inf" in
                    // quotes gives C:\Agent\Baseline\abc_inf\sec.inf. A null Name makes
                    // Path.Combine throw, which ends in FailedToApply.
                    isApplied = this.ApplyInfPolicies(Path.Combine(baselineUemFolder, metadata.Name?.Replace("\"", string.Empty)), baseline.BaselineUuid.ToString());
                    this.logger.LogDebug("Result of applying inf polclies in the baseline: {Uuid} is {Result}", baseline.BaselineUuid, isApplied);
                    if (isApplied)
                    {
                        return BaselineAppliedStatus.SuccessfullyApplied;
                    }

                    return BaselineAppliedStatus.FailedToApply;
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to apply Inf policies of Baseline UUID: {Uuid}, Name: {Name}", baseline.BaselineUuid, baseline.Name);
                return BaselineAppliedStatus.FailedToApply;
            }

            return BaselineAppliedStatus.AlreadyApplied;
        }

        /// <inheritdoc/>
        public bool BackupPolicies()
        {
            // Older backup location directly under AgentBinaryPath. Its files are moved into
            // backupFolder before the existence check.
            var obsoleteInfBackUpFolder = Path.Combine(this.helper.AgentBinaryPath, "Inf_backup");

            this.ReOrganizeBackUpFolder(obsoleteInfBackUpFolder, this.backupFolder);

            bool isBackUpSucessful = true;
            // The master backup is taken once. An existing folder returns true without checking
            // its contents.
            if (!this.fileSystemWrapper.IsDirectoryExists(this.backupFolder))
            {
                this.logger.LogDebug("Starts taking the master backup of INF policies.");
                this.fileSystemWrapper.CreateDirectory(this.backupFolder);

                isBackUpSucessful = this.CreateMasterBackUp();
                if (!isBackUpSucessful)
                {
                    // The folder is removed on failure so that the next call takes the backup
                    // again.
                    this.fileSystemWrapper.DeleteDirectory(this.backupFolder, true);
                }
            }

            return isBackUpSucessful;
        }

        /// <inheritdoc/>
        public void RestorePolicies(bool hasActiveUserSession, bool restoreOnlyUserPolicies)
        {
            // Without a master backup folder, nothing is restored and the method returns without
            // error.
            if (!this.fileSystemWrapper.IsDirectoryExists(this.backupFolder))
            {
                this.logger.LogDebug("Backup folder does not exist");
                return;
            }

            string rollbackIniFile = Path.Combine(this.backupFolder, this.rollbackIni);
            // Both parameters are ignored. The file's existence is not checked and the secedit
            // result is discarded.
            this.ExecuteRestoreCommand(rollbackIniFile);
        }

        /// <inheritdoc/>
        public void CleanUpFolders(PayloadResult baseline)
        {
            try
            {
                // The baseline's INF folder is deleted first and then the uuid folder. Errors are
                // logged and never thrown.
                string baselinePath = Path.Combine(Path.Combine(this.helper.AgentBinaryPath, "Baseline"), baseline.BaselineUuid.ToString());
                string infFolder = baselinePath + "_inf";
                if (this.fileSystemWrapper.IsDirectoryExists(infFolder))
                {
                    this.fileSystemWrapper.DeleteDirectory(infFolder, true);
                }

                if (this.fileSystemWrapper.IsDirectoryExists(baselinePath))
                {
                    this.fileSystemWrapper.DeleteDirectory(baselinePath, true);
                }
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Failed to clean up inf folders");
            }
        }

        /// <inheritdoc/>
        public bool CreateIntermediateBackUp(PayloadResult baseline)
        {
            string intermediateDir = Path.Combine(this.helper.AgentBinaryPath, "Baseline", baseline.BaselineUuid.ToString() + "_infbackup");
            bool isBackUpSucessful = true;
            // Applied baselines that are not marked for reapply skip the backup and report true.
            if (!baseline.BaselineAppliedStatus || baseline.ReapplyStatus)
            {
                // An earlier intermediate backup is deleted so that the rollback template reflects
                // the state right before this apply.
                if (this.fileSystemWrapper.IsDirectoryExists(intermediateDir))
                {
                    this.fileSystemWrapper.DeleteDirectory(intermediateDir, true);
                }

                this.fileSystemWrapper.CreateDirectory(intermediateDir);

                isBackUpSucessful = this.CreateBackUp(intermediateDir);
            }

            return isBackUpSucessful;
        }

        /// <inheritdoc/>
        public bool RestoreIntermediateBackUp(PayloadResult baseline)
        {
            // Uses the Rollback.inf that CreateBackUp wrote into the uuid_infbackup folder.
            string intermediateRollbackFile = Path.Combine(Path.Combine(this.helper.AgentBinaryPath, "Baseline", baseline.BaselineUuid.ToString() + "_infbackup"), this.rollbackIni);
            return this.ExecuteRestoreCommand(intermediateRollbackFile);
        }

        /// <summary>
        /// Method to create master backup.
        /// </summary>
        /// <returns>Boolean value.</returns>
        private bool CreateMasterBackUp()
        {
            return this.CreateBackUp(this.backupFolder);
        }

        /// <summary>
        /// Creates inf backup.
        /// </summary>
        /// <param name="targetFolder">Folder to create backup</param>
        /// <param name="baselineUuid">Uuid of the inf baseline</param>
        /// <returns>Boolean value</returns>
        private bool CreateBackUp(string targetFolder, string baselineUuid = null)
        {
            // Both files are written into targetFolder, so the master and the intermediate backups
            // use the same file names.
            string backUpConfigFile = Path.Combine(targetFolder, this.backupInf);
            string rollbackConfigFile = Path.Combine(targetFolder, this.rollbackIni);
            string configExportArgs = "/Export /CFG \"" + backUpConfigFile + "\"";
            // For example, this gives /GenerateRollback /CFG "...\SeceditBackup.inf" /RBK
            // "...\Rollback.inf" /overwrite /quiet, which derives the rollback from the export
            // made just before it.
            string generateRollbackArgs = "/GenerateRollback /CFG \"" + backUpConfigFile + "\" /RBK " + "\"" + rollbackConfigFile + "\"" + " /overwrite /quiet";

            if (this.helper.IsDebugLoggingEnabled())
            {
                // No caller here passes a uuid, so the log names start with MasterSecedit in both
                // the master and the intermediate backups.
                string exportLogPath = this.BuildLogFilePath(string.IsNullOrEmpty(baselineUuid) ? "MasterSecedit-Export.log" : baselineUuid + "-Export.log");
                string generateRollbackLogPath = this.BuildLogFilePath(string.IsNullOrEmpty(baselineUuid) ? "MasterSecedit-Rollback.log" : baselineUuid + "-Rollback.log");

                configExportArgs = configExportArgs + " /log \"" + exportLogPath + "\"";
                generateRollbackArgs = generateRollbackArgs + " /log \"" + generateRollbackLogPath + "\"";
            }

            // The export must run before rollback generation, because generation reads the
            // exported file. Generation still runs when the export fails, and the result is true
            // only when both commands succeed.
            bool isExportSuccessful = this.baselineHelper.StartSecEditProcess(this.seceditExecutable, configExportArgs);
            return this.baselineHelper.StartSecEditProcess(this.seceditExecutable, generateRollbackArgs) && isExportSuccessful;
        }

        /// <summary>
        /// Method to restore backup inf.
        /// </summary>
        /// <param name="rollbackIniFile">Ini file to be restored.</param>
        /// <param name="baselineUuid">Uuid of the inf baseline.</param>
        /// <returns>Boolean value.</returns>
        private bool ExecuteRestoreCommand(string rollbackIniFile, string baselineUuid = null)
        {
            // The command uses the same database name as ApplyInfPolicies. For example, it gives
            // /CONFIGURE /DB "Secedit.sdb" /CFG "...\Rollback.inf".
            string restoreArgs = " /CONFIGURE /DB \"" + this.seceditBackUpDb + "\" /CFG \"" + rollbackIniFile + "\"";

            if (this.helper.IsDebugLoggingEnabled())
            {
                // With no uuid, which is how both callers here call it, the log file is
                // MasterSecedit-Restore.log.
                string logFileName = string.IsNullOrEmpty(baselineUuid) ? "MasterSecedit-Restore.log" : baselineUuid + "-Restore.log";
                string restoreLogPath = this.BuildLogFilePath(logFileName);

                restoreArgs = restoreArgs + " /log \"" + restoreLogPath + "\"";
            }

            return this.baselineHelper.StartSecEditProcess(this.seceditExecutable, restoreArgs);
        }

        /// <summary>
        /// Method to apply inf.
        /// </summary>
        /// <param name="infFileName">Inf file to apply</param>
        /// <param name="baselineUuid">Uuid of the inf baseline.</param>
        /// <returns>Boolean value</returns>
        private bool ApplyInfPolicies(string infFileName, string baselineUuid)
        {
            string seceditBackUpDb = this.seceditBackUpDb;
            // The leading space and the argument form match ExecuteRestoreCommand. Only the /CFG
            // file differs.
            string applyArgs = " /CONFIGURE /DB \"" + seceditBackUpDb + "\" /CFG \"" + infFileName + "\"";

            if (this.helper.IsDebugLoggingEnabled())
            {
                // For example, a uuid of abc gives a log named abc-Configure.log under
                // BaselineLogsPath.
                var applyLogPath = this.BuildLogFilePath(baselineUuid + "-Configure.log");
                applyArgs = applyArgs + " /log \"" + applyLogPath + "\"";
            }

            return this.baselineHelper.StartSecEditProcess(this.seceditExecutable, applyArgs);
        }

        /// <summary>
        /// Build log file path for backup, rollback and apply.
        /// </summary>
        /// <param name="logFileName">log file name to be built</param>
        /// <returns>log file path</returns>
        private string BuildLogFilePath(string logFileName)
        {
            string baselineLogsDirectory = this.helper.BaselineLogsPath;
            // The logs directory is created on each call so that secedit has a folder to write the
            // /log file into.
            this.fileSystemWrapper.CreateDirectory(baselineLogsDirectory);

            return Path.Combine(baselineLogsDirectory, logFileName);
        }

        private void ReOrganizeBackUpFolder(string obsoleteInfBackUpFolder, string infBackUpFolder)
        {
            if (this.fileSystemWrapper.IsDirectoryExists(obsoleteInfBackUpFolder))
            {
                // The file list is read before the target folder is created. Each file is then
                // copied with overwrite, and the older folder is deleted so later calls skip this
                // work.
                var files = this.fileSystemWrapper.GetFiles(new DirectoryInfo(obsoleteInfBackUpFolder));

                if (!this.fileSystemWrapper.IsDirectoryExists(infBackUpFolder))
                {
                    this.fileSystemWrapper.CreateDirectory(infBackUpFolder);
                }

                foreach (var file in files)
                {
                    var destFilePath = Path.Combine(infBackUpFolder, file.Name);
                    this.fileSystemWrapper.CopyFile(file.FullName, destFilePath, true);
                }

                this.fileSystemWrapper.DeleteDirectory(obsoleteInfBackUpFolder, true);
            }
        }
    }
}
