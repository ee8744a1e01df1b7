/*
 * Rotates the agent's LiteDB password once, guarded by a registry flag under SOFTWARE\LANVAREN.
 * ResetDbPasswordAsync first captures the agent settings: on a first run it creates a backup copy
 * of the database and reads the live settings, and on later runs it reads them from that copy,
 * opened with a backup key kept in the registry. It then generates a passphrase and retries
 * rekeying the main database and the hub cache database, restarting the host communication layer
 * with the new password. On success the settings are written back, the flag is set and the backup
 * files are removed; on failure the databases are checked against the stored key and the settings
 * are restored.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Text;
using LiteDB;
using Core.Provider;
using Core.Model;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Storage.LiteDB.DatabaseHelper;
using Provider.LiteDB;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business
{
    public class PasswordResetHandler : IPasswordResetHandler
    {
        private readonly ILogger<PasswordResetHandler> logger;
        private readonly IDatabaseSetupHelper databaseSetupHelper;
        private readonly IHelper helper;
        private readonly IDbContext dbContext;
        private readonly IRegistryManager registryManager;
        private readonly IHostCommunicationHandler hostCommunicationHandler;
        private readonly IAgentSettingsProvider agentSettingsProvider;
        private readonly IFileSystemWrapper fileSystemWrapper;
        /// <summary>
        /// Pass count for TryResetHubDatabases; its loop counts down from 2 to 0, giving three
        /// tries.
        /// </summary>
        private readonly int maxRetryAttempts = 3;

        public PasswordResetHandler(
            ILogger<PasswordResetHandler> logger,
            IDatabaseSetupHelper databaseSetupHelper,
            IHelper helper,
            IDbContext dbContext,
            IRegistryManager registryManager,
            IHostCommunicationHandler hostCommunicationHandler,
            IAgentSettingsProvider agentSettingsProvider,
            IFileSystemWrapper fileSystemWrapper)
        {
            this.logger = logger;
            this.databaseSetupHelper = databaseSetupHelper;
            this.helper = helper;
            this.dbContext = dbContext;
            this.registryManager = registryManager;
            this.hostCommunicationHandler = hostCommunicationHandler;
            this.agentSettingsProvider = agentSettingsProvider;
            this.fileSystemWrapper = fileSystemWrapper;
        }

        /// <summary>
        /// The key is opened writable because the success flag is written to it later, and it is
        /// passed on so the backup key value can be read from it.
        /// </summary>
        public async Task ResetDbPasswordAsync()
        {
            using RegistryKey subkey = registryManager.OpenSubKey(@"SOFTWARE\LANVAREN", true);
            

            // A missing value defaults to "False", which parses and lets the reset run; a value
            // TryParse rejects ends the method at the next check, just as "True" does.
            var isSuccess = Boolean.TryParse(registryManager.GetValue<string>(subkey, "PasswordResetSuccess", Boolean.FalseString), out bool isresetSuccess);

            if (!isSuccess || isresetSuccess)
            {
                logger.LogInformation("Password reset already completed successfully. Skipping operation.");
                return;
            }

            // Settings are captured before any rekeying so they can be saved back on both the
            // success and the failure path.
            var existingAgentSettings = await GetAgentSettingsFromBackupDbAsync(subkey).ConfigureAwait(false);
            var oldPassword = helper.GetDecryptedDatabaseKey();
            var newPassword = helper.GenerateRandomPassPhrase();

            if (newPassword == null || newPassword.Length==0)
            {
                logger.LogWarning("Generated passphrase is null or empty. Aborting password reset.");
                return;
            }

            // The ASCII string of the generated bytes is the password used for both databases and
            // for the host restart.
            string newPasswordString = Encoding.ASCII.GetString(newPassword);

            if (await TryResetHubDatabases(newPasswordString, oldPassword).ConfigureAwait(false))
            {
                // Settings are saved before the flag is set, so if saving throws the flag stays
                // false and the next run tries again.
                await agentSettingsProvider.SaveAgentSettingAsync(existingAgentSettings).ConfigureAwait(false);
                logger.LogInformation("Setting registry flag to true : {databaseRegistrykey}", "PasswordResetSuccess");
                registryManager.SetValue(subkey, "PasswordResetSuccess", Boolean.TrueString);

                // Cleanup runs after the flag is stored; its errors are logged and swallowed, so
                // the flag stays true even if backups remain.
                HandleSuccessfulReset(subkey);
            }
            else
            {
                await ResetingToLastSavedPassword(existingAgentSettings).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// An absent Backup folder marks a first attempt: the live database is copied there and
        /// settings come from the current database. If the folder exists, settings are read from
        /// the earlier copy instead.
        /// </summary>
        private async Task<AgentSettingModel[]> GetAgentSettingsFromBackupDbAsync(RegistryKey subKey)
        {
            var backupDirectory = System.IO.Path.Combine(helper.AgentDataPath, "Backup");
            var backupDbPath = System.IO.Path.Combine(backupDirectory, "hubagent.litedb");

            if (!(fileSystemWrapper.IsDirectoryExists(backupDirectory)))
            {
                logger.LogInformation("Backup directory does not exist. Creating and copying database.");
                CreateBackupDatabase(backupDirectory, backupDbPath);
                return await agentSettingsProvider.GetAllSettingsAsync().ConfigureAwait(false);
            }
            else
            {
                logger.LogInformation("Backup directory exists. Attempting to use backup database.");
                return await ReadAgentSettingsFromBackupFile(subKey, backupDbPath).ConfigureAwait(false);
            }
        }

        private void CreateBackupDatabase(string backupDirectory, string backupDbPath)
        {
            fileSystemWrapper.CreateDirectory(backupDirectory);
            fileSystemWrapper.CopyFile(helper.DbFilePath, backupDbPath, true);
            // The key in use at copy time is protected and stored under the backup value name, so
            // the copied file can still be opened after the main key changes.
            helper.GenerateOrStoreAndProtectDatabaseKey("awsecureV2Backup", null!, Encoding.ASCII.GetBytes(helper.GetDecryptedDatabaseKey()), false);
            logger.LogInformation("Backup Created Successfully.");
        }

        private async Task<AgentSettingModel[]> ReadAgentSettingsFromBackupFile(RegistryKey subKey, string backupDbPath)
        {
            try
            {
                // Any failure from here on, such as a missing value or a wrong password, falls
                // through to the catch and the current database is used.
                var encodedValue = (byte[])registryManager.GetValue(subKey, "awsecureV2Backup");
                var unprotectedDbKey = helper.GetUnprotectedDatabaseKey(encodedValue!);
                BsonMapper.Global.Entity<AgentSettingModel>().Id((oid) => oid.Key, true);

                using (var liteDatabase = new LiteDatabase("FileName=" + backupDbPath + ";Password='" + Encoding.ASCII.GetString(unprotectedDbKey) + "';Connection='Shared';auto-rebuild=true"))
                {
                    var agentSetting = liteDatabase.GetCollection<AgentSettingModel>("AgentSettingModel", BsonAutoId.ObjectId);
                    return agentSetting.FindAll().ToArray();
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error reading from the backup LiteDB database. Returning from Current Db");
                return await agentSettingsProvider.GetAllSettingsAsync().ConfigureAwait(false);
            }
        }

        private async Task<bool> TryResetHubDatabases(string newPassword, string oldPassword)
        {
            logger.LogInformation("Attempting to reset Hub database password...");

            bool mainDbReset = false;
            // Once the main database is rekeyed, mainDbReset skips that step on later passes, so
            // only the hub cache database is retried with the same old and new passwords.
            for (int attempt = maxRetryAttempts - 1; attempt >= 0; attempt--)
            {
                if (!mainDbReset && !databaseSetupHelper.ResetDBPassword(helper.DbFilePath, "awsecureV2", newPassword, oldPassword))
                {
                    logger.LogError("Failed to reset Hub database password. Retrying...");
                    continue;
                }

                using var key = registryManager.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);

                // The new key is stored only after the main database accepts it, so the stored key
                // keeps matching the main file even if the cache database then fails.
                helper.GenerateOrStoreAndProtectDatabaseKey("awsecureV2", key, Encoding.ASCII.GetBytes(newPassword), true);
                dbContext.DbPassword = null;
                mainDbReset = true;

                if (databaseSetupHelper.ResetDBPassword(helper.HubDbFilePath, "awsecureV2", newPassword, oldPassword))
                {
                    await hostCommunicationHandler.StopAsync().ConfigureAwait(false);
                    // Success is reported only after the host has been stopped and started again
                    // on the cache database with the new password.
                    await hostCommunicationHandler.StartClientPlatformHostAsync(helper.HubDbFilePath, newPassword, false).ConfigureAwait(false);
                    return true;
                }

                logger.LogError("Failed to reset Hub cache database password. Retrying...");
            }

            // Reached after three failed passes, including the case where the main database and
            // stored key already changed but the cache database never did.
            logger.LogError("Failed to reset Hub database password after multiple attempts.");
            return false;
        }

        private void HandleSuccessfulReset(RegistryKey subkey)
        {
            try
            {
                logger.LogInformation("Password reset successful. Deleting backup files.");
                // Backup files of both databases go first, then the Backup folder, then the
                // registry copy of the old key; an exception skips the remaining steps.
                databaseSetupHelper.DeleteLiteDbBackupFiles(helper.DbFilePath);
                databaseSetupHelper.DeleteLiteDbBackupFiles(helper.HubDbFilePath);

                var backupDirectory = System.IO.Path.Combine(helper.AgentDataPath, "Backup");
                logger.LogInformation("Deleting backup directory: {backupDirectory}", backupDirectory);
                fileSystemWrapper.DeleteDirectory(backupDirectory, true);

                logger.LogInformation("Deleting backup Registry");
                registryManager.DeleteValue("SOFTWARE\\LANVAREN", "awsecureV2Backup", false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error during successful password reset handling: {message}", ex.Message);
            }
        }

        private async Task ResetingToLastSavedPassword(AgentSettingModel[] existingAgentSettings)
        {
            logger.LogError("Password reset failed. Reverting to last saved password.");

            // Both databases are checked with the stored key; the second check runs only if the
            // first returns true, and if either returns false the host is restarted with the
            // stored key.
            if (!databaseSetupHelper.CheckAndDeleteDb(helper.DbFilePath, helper.GetDecryptedDatabaseKey(), true)
                || !databaseSetupHelper.CheckAndDeleteDb(helper.HubDbFilePath, helper.GetDecryptedDatabaseKey(), true))
            {
                dbContext.DbPassword = null;
                await hostCommunicationHandler.StopAsync().ConfigureAwait(false);
                await hostCommunicationHandler.StartClientPlatformHostAsync(helper.HubDbFilePath, helper.GetDecryptedDatabaseKey(), false).ConfigureAwait(false);
            }

            await agentSettingsProvider.SaveAgentSettingAsync(existingAgentSettings).ConfigureAwait(false);
        }
    }
}
