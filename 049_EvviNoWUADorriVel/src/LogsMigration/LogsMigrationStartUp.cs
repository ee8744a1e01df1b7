/*
 * Moves old per-user log folders to a new location when a user is logged on and one of four agent
 * events fires. The IsLogsMigrated flag, read through the communication handler, gates the work.
 * For each mapping the code rewrites the home-directory path for every user profile and collects
 * the source folders that exist. It then copies each folder in parallel to its target and deletes
 * the source. The flag is set only on a run that finds no source folders, so after a successful
 * move it is set by the next qualifying event.
 */
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using System.Text.RegularExpressions;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;

namespace EvviNo.WUA.DorriVel.LogsMigration
{
    public class LogsMigrationStartUp : Win32AgentEventSubscriberBase
    {

        /// <summary>
        /// Matched case-insensitively as a regular expression in file names and replaced in
        /// GetRebrandedString.
        /// </summary>
        private const string LegacyString = "evteto"; //NOSONAR


        private readonly ILogger<LogsMigrationStartUp> logger;
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IHelper helper;
        /// <summary>
        /// Cached after the first lookup and reused by later events.
        /// </summary>
        private string userHomeDirectory;
        private readonly IHandleCommunication handleCommunication;


        private readonly Dictionary<string, string> fileDirectoriesToMove = new Dictionary<string, string>()
        {
            { @"AppData\Local\EvteTo", @"AppData\Local\EvviNo\IntelligentHub\Logs" }
        };

        public LogsMigrationStartUp(IWin32TaskScheduler taskScheduler, ILogger<LogsMigrationStartUp> logger, IFileSystemWrapper fileSystemWrapper, IHelper helper, IHandleCommunication handleCommunication)
            : base(taskScheduler)
        {
            this.logger = logger;
            this.fileSystemWrapper = fileSystemWrapper;
            this.helper = helper;
            this.handleCommunication = handleCommunication;
        }

        protected override async Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            try
            {

                if (!helper.IsLoggedOn())
                {
                    return;
                }

                // Only these four events start a migration; all other events do nothing.
                switch (agentContext.Event)
                {
                    case Win32AgentEvent.Initialize_StartupDelayed:
                    case Win32AgentEvent.SessionChange_Logon:
                    case Win32AgentEvent.MachineSessionUnlocked:
                    case Win32AgentEvent.DSMLogonScript:
                        await this.MigrateLogsAsync().ConfigureAwait(false);
                        break;
                }

            }
            catch (System.Exception ex)
            {
                this.logger.LogError(ex, "Error handling agent context event: {Event}", agentContext.Event);
            }
        }

        private async Task MigrateLogsAsync()
        {
            bool isLogsMigrated = await this.handleCommunication.GetDataAsync<bool>("HubConfigurations", "IsLogsMigrated").ConfigureAwait(false);
            if (isLogsMigrated)
            {
                this.logger.LogDebug("Skipped migration for Logs as isLogsMigrated is {IsLogsMigrated}", isLogsMigrated);
                return;
            }
            try
            {
                // An empty or whitespace value counts as not yet fetched, so a blank result is
                // fetched again next time.
                if (string.IsNullOrWhiteSpace(this.userHomeDirectory))
                {
                    this.userHomeDirectory = await this.helper.GetUserHomeDirectoryAsync().ConfigureAwait(false);
                }

                Dictionary<string, string> logFoldersToCollect = new Dictionary<string, string>();

                foreach (var item in this.fileDirectoriesToMove)
                {
                    string logsPath = Path.Combine(this.userHomeDirectory, item.Key);
                    string rebrandedLogsPath = Path.Combine(this.userHomeDirectory, item.Value);

                    // Each path is rebuilt for every profile, so one logged-on user's run also
                    // moves the matching folders of the other profiles returned.
                    foreach (string profile in this.helper.GetAllUserProfiles())
                    {
                        string resultPathAbsolute = ReplaceUserProfile(logsPath, profile);

                        if (this.fileSystemWrapper.IsDirectoryExists(resultPathAbsolute))
                        {
                            string newPathAbsolute = ReplaceUserProfile(rebrandedLogsPath, profile);
                            logFoldersToCollect[resultPathAbsolute] = newPathAbsolute;
                        }
                    }

                    // The dictionary spans all mappings and the return sits inside the loop, so an
                    // empty result ends the whole method right after setting the flag.
                    if (!logFoldersToCollect.Any())
                    {
                        // mark as migrated
                        await this.handleCommunication.SetDataAsync<bool>("HubConfigurations", "IsLogsMigrated", true).ConfigureAwait(false);
                        return;
                    }

                    // Folders are copied concurrently on thread-pool tasks; each task catches its
                    // own errors, so one failed folder stops neither the others nor the wait.
                    await Task.WhenAll(logFoldersToCollect.Select(logFolder =>
                     Task.Run(() => this.CopyFilesIntoTargetDirectoryAndDeleteSourceDirectory(logFolder.Key, logFolder.Value))))
                     .ConfigureAwait(false);
                }

            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error in migrating Logs");
            }
        }

        /// <summary>
        /// Replaces the third backslash-separated segment, which for a home path such as
        /// C:\Users\someone is the user folder. For example, C:\Users\someone\AppData\Local\X with
        /// profile other becomes C:\Users\other\AppData\Local\X. A path with fewer than three
        /// segments throws IndexOutOfRangeException, which MigrateLogsAsync catches.
        /// </summary>
        private string ReplaceUserProfile(string path, string profile)
        {
            string[] all = path.Split('\\');
            all[2] = profile;
            return string.Join(@"\", all);
        }

        private void CopyFilesIntoTargetDirectoryAndDeleteSourceDirectory(string source, string target)
        {
            try
            {
                this.EnsureTargetDirectoryExists(target);
                this.CopyFiles(source, target);
                // The source is deleted recursively only after every file has been copied; a copy
                // failure skips the delete and leaves the source for the next run.
                this.fileSystemWrapper.DeleteDirectory(source, true);
                this.logger.LogDebug("Files and folders moved successfully from {Source} to  {Destination}!", source, target);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Files and folders failed to move from {Source} to  {Destination}!", source, target);
            }
        }

        private void EnsureTargetDirectoryExists(string target)
        {
            if (!this.fileSystemWrapper.IsDirectoryExists(target))
            {
                this.fileSystemWrapper.CreateDirectory(target);
            }
        }

        private void CopyFiles(string source, string target)
        {
            // Files keep their relative subfolder, because the part of each file's directory after
            // the source path becomes a folder under the target. For example, source\a\b.log ends
            // up as target\a\b_NonRebranded.log when the name has no legacy string.
            foreach (var file in this.fileSystemWrapper.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                var newFileName = this.GetRebrandedString(this.fileSystemWrapper.GetFileNameWithoutExtension(file)) + "_NonRebranded" +
                                  this.fileSystemWrapper.GetExtension(file);
                var targetDirectory = Path.Combine(target, Path.GetDirectoryName(file).Substring(source.Length).TrimStart('\\', '/'));
                this.EnsureTargetDirectoryExists(targetDirectory);
                var targetFilePath = Path.Combine(targetDirectory, newFileName);
                this.fileSystemWrapper.CopyFile(file, targetFilePath, true);
            }
        }
        /// <summary>
        /// Null or empty names are returned as they are; otherwise every case-insensitive
        /// occurrence of the legacy string is replaced.
        /// </summary>
        private string GetRebrandedString(string inputString)
        {
            if (!string.IsNullOrEmpty(inputString))
            {
                return Regex.Replace(inputString, LegacyString, "EvviNo", RegexOptions.IgnoreCase);
            }
            else
            {
                return inputString;
            }
        }
    }
}
