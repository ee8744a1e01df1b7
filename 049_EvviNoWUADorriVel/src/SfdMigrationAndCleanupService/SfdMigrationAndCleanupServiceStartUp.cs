/*
 * On an agent-updated or SFD post-evaluation event, runs a single pass of two maintenance steps
 * through the external deploy command tool, and drops any event that arrives while a pass is still
 * running. If the tool is missing, the pass stores both "HubConfigurations" flags as true so that
 * later passes skip both steps. Otherwise each step runs only when its stored flag is not true.
 * The first step that needs it probes the tool by running it with no arguments and searching its
 * standard output for each argument string. That probe result is kept in a field for the rest of
 * the pass and cleared when the next pass starts.
 */
using VELVEREN.Win32.Agent.Entity.Process;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.ProcessStartHelper;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;

namespace EvviNo.WUA.DorriVel.SfdMigrationAndCleanupService
{
    /// <summary>
    /// Triggers migration and cleanup operations when agent or SFD posteval updates are detected.
    ///
    /// This service responds to both <see cref="Win32AgentEvent.AgentUpdated"/> and
    /// <see cref="Win32AgentEvent.SfdPosteval"/> events and performs cache-specific migrations:
    /// - AppsV2 migration when the IsAppsV2DataMigratedV2 flag is false
    /// - Deletion of archived apps from SFD cache when the IsArchiveAppsDeletedFromCache flag is false
    /// </summary>
    public class SfdMigrationAndCleanupServiceStartUp : Win32AgentEventSubscriberBase
    {
        /// <summary>
        /// Each of these strings is used twice: it is searched for in the tool's no-argument output
        /// to decide support, and it is passed as the command-line argument when the step runs.
        /// </summary>
        private const string DeployCmdCommandArgumentForRefreshApps = "/refreshappsfromregistry"; //To migrate AppsV2 data.
        private const string DeployCmdCommandArgumentForRefreshAppsV2 = "/refreshappsfromregistryV2"; //To migrate AppsV2 data to LiteDB cache.
        private const string DeployCmdCommandArgumentForDeletingArchivedApps = "/deletearchiveappsfromcache"; //To delete archived apps from SFD cache.

        private readonly IDeployCommandExecutor deployCommandExecutor;
        private readonly IHandleCommunication handleCommunication;
        private readonly ILogger<SfdMigrationAndCleanupServiceStartUp> logger;
        /// <summary>
        /// Null means the tool has not been probed during the current pass. Both step methods fill
        /// it before calling TriggerCommandIfSupportedAsync, which reads it without a null check.
        /// </summary>
        private Dictionary<string, bool> supportedCommandsDictionary;
        /// <summary>
        /// One permit, taken with a zero timeout, so overlapping events are skipped rather than
        /// queued.
        /// </summary>
        private readonly SemaphoreSlim startupEventExecutionGuard = new(1, 1);

        #region Constructor

        public SfdMigrationAndCleanupServiceStartUp(
            IWin32TaskScheduler taskScheduler,
            ILogger<SfdMigrationAndCleanupServiceStartUp> logger,
            IDeployCommandExecutor deployCommandExecutor,
            IHandleCommunication handleCommunication) : base(taskScheduler)
        {
            this.logger = logger;
            this.deployCommandExecutor = deployCommandExecutor;
            this.handleCommunication = handleCommunication;
        }

        #endregion

        #region Events

        /// <summary>
        /// Events other than the two handled ones are ignored. Any exception is logged and not
        /// rethrown, so a failed pass does not propagate to the event source.
        /// </summary>
        protected override async Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            try
            {
                switch (agentContext.Event)
                {
                    case Win32AgentEvent.AgentUpdated:
                    case Win32AgentEvent.SfdPosteval:
                        // WaitAsync(0) returns false at once if the permit is held, and the event
                        // is then dropped.
                        if (!await startupEventExecutionGuard.WaitAsync(0).ConfigureAwait(false))
                        {
                            logger.LogDebug("Skipped migration/cleanup because another execution is already in progress for event: {Event}", agentContext.Event);
                            return;
                        }

                        try
                        {
                            // Cleared so each pass probes the tool again instead of reusing
                            // support results from an earlier pass.
                            supportedCommandsDictionary = null;
                            var isDeployCmdExists = deployCommandExecutor.CheckIfDeployCmdExists();
                            if (!isDeployCmdExists)
                            {
                                logger.LogDebug("Skipped migration DeployCmd does not exist. Marking IsAppsV2DataMigratedV2 and IsArchiveAppsDeletedFromCache as true.");
                                //need to add in case DeployCmd does not exist as the below code relies on supported dictionary, which will not be added if DeployCmd is not present.
                                await handleCommunication
                                    .SetDataAsync("HubConfigurations", "IsAppsV2DataMigratedV2", true)
                                    .ConfigureAwait(false);

                                await handleCommunication
                                    .SetDataAsync("HubConfigurations", "IsArchiveAppsDeletedFromCache", true)
                                    .ConfigureAwait(false);
                                return;
                            }

                            //Executing both migration and cleanup operations since there is the only usecase.
                            await HandleMigrationOrCleanupTaskAsync(cacheKey: "HubConfigurations",
                                                                    dataKey: "IsAppsV2DataMigratedV2",
                                                                    skipLogMessage: "Skipped migration for AppsV2 as IsAppsV2DataMigratedV2 is {0}",
                                                                    migrationOrCleanupTaskAsync: () => MigrateAppsV2FromRegistryAsync()
                                                                    ).ConfigureAwait(false);

                            // Runs after the AppsV2 step has finished. If that step already probed
                            // the tool, this step reuses the same dictionary.
                            await HandleMigrationOrCleanupTaskAsync(cacheKey: "HubConfigurations",
                                                                    dataKey: "IsArchiveAppsDeletedFromCache",
                                                                    skipLogMessage: "Skipped Deleting Archived Apps From HubCache as isArchiveAppsDeletedFromCache is {0}",
                                                                    migrationOrCleanupTaskAsync: () => DeleteArchivedAppsFromHubCacheAsync()
                                                                ).ConfigureAwait(false);
                        }
                        finally
                        {
                            // Released in finally so that an exception during the pass does not
                            // leave the permit held, which would block every later event.
                            startupEventExecutionGuard.Release();
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error handling agent context event: {Event}", agentContext.Event);
            }
        }

        /// <summary>
        /// The semaphore is disposed only on an explicit dispose, after the base class has released
        /// its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                startupEventExecutionGuard.Dispose();
            }
        }

        #endregion

        #region Private Abstractions

        /// <summary>
        /// Only a stored value of true skips the task; any other value runs it. The skip message is
        /// used as a log template, with its {0} placeholder filled by the flag value. This method
        /// only reads the flag and never stores it.
        /// </summary>
        private async Task HandleMigrationOrCleanupTaskAsync(string cacheKey, string dataKey, string skipLogMessage, Func<Task> migrationOrCleanupTaskAsync)
        {
            //Check if command is already executed
            var isCommandExecuted = await handleCommunication.GetDataAsync<bool>(cacheKey, dataKey).ConfigureAwait(false);
            if (isCommandExecuted == true)
            {
                logger.LogDebug(skipLogMessage, isCommandExecuted);
                return;
            }
            await migrationOrCleanupTaskAsync().ConfigureAwait(false);
        }

        private async Task DeleteArchivedAppsFromHubCacheAsync()
        {

            // Probes the tool only if the AppsV2 step has not already done so in this pass.
            if (supportedCommandsDictionary == null)
            {
                supportedCommandsDictionary = await GetSupportedCommandsAsync().ConfigureAwait(false);
            }
            await TriggerCommandIfSupportedAsync(DeployCmdCommandArgumentForDeletingArchivedApps).ConfigureAwait(false);
        }

        /// <summary>
        /// Prefers the V2 refresh. If that command runs, the step stops there. If not, it checks
        /// the older "IsAppsV2DataMigrated" flag and runs the plain registry refresh only when that
        /// flag is not true and the plain command is supported. Example: V2 unsupported, older flag
        /// false, plain supported, so "/refreshappsfromregistry" runs.
        /// </summary>
        private async Task MigrateAppsV2FromRegistryAsync()
        {
            if (supportedCommandsDictionary == null)
            {
                supportedCommandsDictionary = await GetSupportedCommandsAsync().ConfigureAwait(false);
            }
            //To prevent overwrites from older data from registry, we want to skip execution of refreshappsfromregistry
            if (await TriggerCommandIfSupportedAsync(DeployCmdCommandArgumentForRefreshAppsV2).ConfigureAwait(false))
            {
                return;
            }
            //Backup check for Sim Users, as they don't have the LiteDb cache .
            var isAppsV2DataMigrated = await handleCommunication.GetDataAsync<bool>("HubConfigurations", "IsAppsV2DataMigrated").ConfigureAwait(false);
            if (isAppsV2DataMigrated == true)
            {
                logger.LogDebug("Skipped migration for AppsV2 as IsAppsV2DataMigrated is {IsAppsV2DataMigrated}", isAppsV2DataMigrated);
                return;
            }
            await TriggerCommandIfSupportedAsync(DeployCmdCommandArgumentForRefreshApps).ConfigureAwait(false);
        }



        private async Task<bool> TriggerCommandIfSupportedAsync(string commandArgument)
        {
            // A command runs only when its key is present and marked true. Otherwise the method
            // returns false, which lets MigrateAppsV2FromRegistryAsync fall back.
            if (supportedCommandsDictionary.TryGetValue(commandArgument, out bool supported) && supported)
            {
                await TriggerDeployCmdAsync(commandArgument).ConfigureAwait(false);
                return true;

            }

            logger.LogDebug("Skipped unsupported command {commandArgument}", commandArgument);
            return false;
        }

        private async Task<Dictionary<string, bool>> GetSupportedCommandsAsync()
        {
            // Only the standard output text is examined; the process result is not otherwise
            // checked.
            ProcessResult result = await deployCommandExecutor.ExecuteProcessAsync(commandLineArgs: string.Empty).ConfigureAwait(false);

            // Matching uses a plain substring test. Because "/refreshappsfromregistry" is a prefix
            // of "/refreshappsfromregistryV2", output that lists only the V2 argument also marks
            // the plain one as supported.
            var supportedCommands = new Dictionary<string, bool>
            {
                [DeployCmdCommandArgumentForRefreshApps] = result.StandardOutput.Contains(DeployCmdCommandArgumentForRefreshApps),
                [DeployCmdCommandArgumentForRefreshAppsV2] = result.StandardOutput.Contains(DeployCmdCommandArgumentForRefreshAppsV2),
                [DeployCmdCommandArgumentForDeletingArchivedApps] = result.StandardOutput.Contains(DeployCmdCommandArgumentForDeletingArchivedApps)
            };

            logger.LogDebug("Supported Commands: {Commands}", string.Join(", ", supportedCommands.Select(kvp => $"[{kvp.Key}: {kvp.Value}]")));
            return supportedCommands;
        }

        private async Task TriggerDeployCmdAsync(string command)
        {
            logger.LogInformation("Calling {Command}.", command);
            // The result of the process is not examined, so this step counts as done once the
            // process call completes without throwing.
            await deployCommandExecutor.ExecuteProcessAsync(command).ConfigureAwait(false);
        }



        #endregion



    }
}
