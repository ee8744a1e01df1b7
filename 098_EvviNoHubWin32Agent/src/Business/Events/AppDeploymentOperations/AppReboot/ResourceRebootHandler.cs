/*
 * Decides, from the state of an app deployment or a targeted system update, whether to schedule a
 * device reboot or to clean up reboot bookkeeping after one. The three public HandleRebootsAsync
 * overloads classify their input. They route either to ProcessRebootAsync, which turns the
 * policy's DelayAfter string into a delay and hands it to ScheduleRebootAsync, or to the
 * post-install and post-abort handlers. State is shared in two places: a per-resource reboot entry
 * written through the registry operations, and agent settings keys for the overall deadline, the
 * prompt timeout and a reboot-fired flag. The single agent-wide deadline only moves earlier when
 * scheduling, and is recomputed from the remaining registry entries whenever entries are removed.
 */
namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppReboot
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.Entity;
    using VELVEREN.Win32.Utilities.Extensions;
    using VELVEREN.Win32.Utilities.FeatureHelper;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using VELVEREN.Win32.Utilities.RebootManagement.Interfaces;
    using Core.Business;
    using Core.Model;
    using Core.Provider;
    using global::EvviNo.Hub.HubApi.Apps;
    using global::EvviNo.Hub.HubApi.TargetedUpdates;
    using Microsoft.Extensions.Logging;

    /// <inheritdoc cref="IResourceRebootHandler"/>
    public class ResourceRebootHandler : IResourceRebootHandler
    {
        private readonly ILogger<ResourceRebootHandler> logger;
        private readonly IFeatureHelper featureHelper;
        private readonly IHelper helper;
        /// <summary>
        /// Holds the agent-wide settings RebootManagement.Deadline, RebootManagement.Timeout and
        /// RebootManagement.IsRebootFired, which this class reads and writes.
        /// </summary>
        private readonly IAgentSettingsProvider agentSettingsProvider;
        /// <summary>
        /// Stores one reboot entry per resource, keyed by the resource id passed in, and yields a
        /// deadline back from those entries after removals.
        /// </summary>
        private readonly IPerformRebootRegistryOperations rebootRegistryOperations;
        private readonly IManageReboots rebootManager;
        private readonly IEvaluateReboot evaluateReboot;

        /// <summary>
        /// True only when the operation is still Running, its status last reported an Execution
        /// state, and that execution is PendingReboot; a null operation yields false.
        /// </summary>
        private static bool DoesAppRequireARebootToInstall(DeploymentOperation deploymentOperation)
        {
            return deploymentOperation != null && deploymentOperation.State ==
                OperationStateType.Running && deploymentOperation.Status.LastStateCase ==
                DeploymentStatus.LastStateOneofCase.Execution && deploymentOperation.Status.Execution ==
                DeploymentExecutionState.PendingReboot;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceRebootHandler"/> class.
        /// </summary>
        /// <param name="agentSettingsProvider">An implementation of <see cref="IAgentSettingsProvider"/>.</param>
        /// <param name="rebootRegistryOperations">An implementation of <see cref="IPerformRebootRegistryOperations"/>.</param>
        /// <param name="rebootManager">An implementation of <see cref="IManageReboots"/>.</param>
        /// <param name="evaluateReboot">An implementation of <see cref="IEvaluateReboot"/>.</param>
        /// <param name="helper">An implementation of <see cref="IHelper"/>.</param>
        /// <param name="featureHelper">An implementation of <see cref="IFeatureHelper"/>.</param>
        /// <param name="logger">An implementation of <see cref="ILogger"/>.</param>
        public ResourceRebootHandler(
            IAgentSettingsProvider agentSettingsProvider,
            IPerformRebootRegistryOperations rebootRegistryOperations,
            IManageReboots rebootManager,
            IEvaluateReboot evaluateReboot,
            IHelper helper,
            IFeatureHelper featureHelper,
            ILogger<ResourceRebootHandler> logger)
        {
            this.agentSettingsProvider = agentSettingsProvider;
            this.rebootRegistryOperations = rebootRegistryOperations;
            this.rebootManager = rebootManager;
            this.evaluateReboot = evaluateReboot;
            this.helper = helper;
            this.featureHelper = featureHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Handles reboots for install operations
        /// </summary>
        /// <param name="applicationData">ApplicationData object.</param>
        /// <param name="deploymentOperation">DeploymentOperation object.</param>
        /// <returns>Returns boolean value.</returns>
        public async Task<bool> HandleRebootsAsync(ApplicationData applicationData, DeploymentOperation deploymentOperation)
        {
            if (applicationData == null || deploymentOperation == null)
            {
                return false;
            }

            // Every branch below is gated on the EnhancedRebootToast feature; when it is off,
            // nothing is scheduled or cleaned up and the result is false.
            bool isEnhancedRebootToastFeatureEnabled = await this.featureHelper.IsFeatureEnabledAsync("EnhancedRebootToast").ConfigureAwait(false);
            if (!isEnhancedRebootToastFeatureEnabled)
            {
                return false;
            }

            // The pending-reboot check comes first, so it wins over the later branches;
            // IgnoreReboots set to true skips scheduling and falls through to the checks below,
            // while a missing flag counts as not ignored.
            if (DoesAppRequireARebootToInstall(deploymentOperation) && deploymentOperation.Flags?.IgnoreReboots != true)
            {
                // The app's product code becomes the registry key, which is what
                // RemoveCancelledAppFromRegistry later removes by when the app is aborted.
                RebootResource rebootResource = new RebootResource()
                {
                    ResourceType = ResourceType.APPS,
                    ResourceId = applicationData.ProductCode,
                    Name = applicationData.Name,
                    RestartDelayAfter = applicationData.PolicyInfo?.RestartInfo?.DelayAfter,
                    SystemPromptTimeout = applicationData.PolicyInfo?.RestartInfo?.SystemPromptTimeout
                };

                return await this.ProcessRebootAsync(rebootResource).ConfigureAwait(false);
            }
            else if (deploymentOperation.State == OperationStateType.Completed || deploymentOperation.Status?.FinalDetection == FinalDetectionState.Succeeded)
            {
                this.logger.LogDebug("Check for Apps installed after reboot");
                return await this.HandleInstallCompletedPostRebootAsync().ConfigureAwait(false);
            }
            else if (deploymentOperation.State == OperationStateType.Aborted)
            {
                this.logger.LogDebug("App installation cancelled or aborted after reboot");
                return await this.HandleAppAbortPostRebootAsync(applicationData).ConfigureAwait(false);
            }

            return false;
        }

        /// <summary>
        /// Handles reboots for app operations.
        /// </summary>
        /// <param name="applicationData">ApplicationData object.</param>
        /// <returns>Returns boolean value.</returns>
        public async Task<bool> HandleRebootsAsync(ApplicationData applicationData)
        {
            if (applicationData == null)
            {
                return false;
            }

            bool isEnhancedRebootToastFeatureEnabled = await this.featureHelper.IsFeatureEnabledAsync("EnhancedRebootToast").ConfigureAwait(false);
            if (!isEnhancedRebootToastFeatureEnabled)
            {
                this.logger.LogInformation("Enhanced reboot toast feature is not enabled. Skipping reboot handling for app: {AppName}", applicationData.Name);
                return false;
            }

            // Same flow as the overload above, driven by the app's stage instead of a live
            // operation; IgnoreReboots comes from the last result's operation flags.
            if (applicationData.Stage == DeploymentStage.PendingReboot && applicationData.LastResult?.LastOperationFlags?.IgnoreReboots != true)
            {
                RebootResource rebootResource = new RebootResource()
                {
                    ResourceType = ResourceType.APPS,
                    ResourceId = applicationData.ProductCode,
                    Name = applicationData.Name,
                    RestartDelayAfter = applicationData.PolicyInfo?.RestartInfo?.DelayAfter,
                    SystemPromptTimeout = applicationData.PolicyInfo?.RestartInfo?.SystemPromptTimeout
                };

                return await this.ProcessRebootAsync(rebootResource).ConfigureAwait(false);
            }
            else if (applicationData.Stage == DeploymentStage.Installed)
            {
                this.logger.LogDebug("Check for Apps installed after reboot");
                return await this.HandleInstallCompletedPostRebootAsync().ConfigureAwait(false);
            }
            else if (applicationData.Stage == DeploymentStage.InstallFailed || applicationData.Stage == DeploymentStage.Uninstalled)
            {
                this.logger.LogDebug("App installation failed or uninstalled after reboot");
                return await this.HandleAppAbortPostRebootAsync(applicationData).ConfigureAwait(false);
            }

            return false;
        }

        /// <summary>
        /// Handles reboots for system update operations.
        /// </summary>
        /// <param name="updateData">TargetedSystemUpdateData object.</param>
        /// <returns>Returns boolean value.</returns>
        public async Task<bool> HandleRebootsAsync(TargetedSystemUpdateData updateData)
        {
            // Unlike the app overloads, there is no feature-flag gate here, and any exception is
            // logged and reported as false.
            try
            {
                if (updateData == null)
                {
                    return false;
                }

                if (updateData.Status == DeploymentStage.PendingReboot)
                {
                    // The update's Uuid is the registry key and its ArticleId the display name.
                    RebootResource rebootResource = new RebootResource()
                    {
                        ResourceType = ResourceType.TARGETED_SYSTEM_UPDATE,
                        ResourceId = updateData.Uuid,
                        Name = updateData.ArticleId,
                        RestartDelayAfter = updateData.PolicyInfo?.RestartInfo?.DelayAfter,
                        SystemPromptTimeout = updateData.PolicyInfo?.RestartInfo?.SystemPromptTimeout
                    };

                    return await this.ProcessRebootAsync(rebootResource).ConfigureAwait(false);
                }
                else if (updateData.Status == DeploymentStage.Installed)
                {
                    this.logger.LogDebug("Check for Updates installed after reboot");
                    return await this.HandleInstallCompletedPostRebootAsync().ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error while handling targeted system update reboot.");
            }

            // Statuses other than PendingReboot and Installed change nothing and return false.
            return false;
        }

        private Task<bool> ProcessRebootAsync(RebootResource rebootResource)
        {
            this.logger.LogDebug("Reboot is required for the resourceType: {Type} resource : {Name}", rebootResource.ResourceType, rebootResource.Name);
            // A DelayAfter that fails to parse, or a zero or negative delay, is treated as reboot
            // immediately; TimeSpan.MaxValue from a null DelayAfter passes through unchanged.
            if (!this.TryGetRebootTimeSpan(rebootResource.RestartDelayAfter, out TimeSpan rebootTimeSpan) || rebootTimeSpan <= TimeSpan.Zero)
            {
                this.logger.LogDebug("Reboot is required for the resourceType: {Type} resource : {Name} now", rebootResource.ResourceType, rebootResource.Name);
                rebootTimeSpan = TimeSpan.Zero;
            }

            // MaxValue marks a reboot with no deadline; ScheduleRebootAsync maps it to
            // DateTime.MaxValue instead of adding it to the current time, which would overflow.
            if (rebootTimeSpan == TimeSpan.MaxValue)
            {
                this.logger.LogDebug("Reboot needed but prompt not required for the resourceType: {Type} resource : {Name} now", rebootResource.ResourceType, rebootResource.Name);
            }

            return this.ScheduleRebootAsync(rebootResource, rebootTimeSpan);
        }

        /// <summary>
        /// Parses DelayAfter as either days alone or days:hours:minutes:seconds, each part an
        /// integer from 0 to 99. Null yields MaxValue and empty yields Zero. Any other part count,
        /// a non-numeric part or an out-of-range value returns false. For example "2" gives two
        /// days, "1:02:30:00" gives 1 day 2 hours 30 minutes (26.5 hours in all), and "1:100:0:0"
        /// fails the range check.
        /// </summary>
        private bool TryGetRebootTimeSpan(string delayAfter, out TimeSpan timeSpan)
        {
            bool EnsureRange(int data)
            {
                if (data < 0 || data > 99)
                {
                    this.logger.LogError("Data was out of range < 0 || > 99 : {Data}.", data);
                    return false;
                }

                return true;
            }

            if (delayAfter == null)
            {
                timeSpan = TimeSpan.MaxValue;
                return true;
            }

            if (delayAfter.Length == 0)
            {
                timeSpan = TimeSpan.Zero;
                return true;
            }

            string[] delayAfterArray = delayAfter.Split(':');
            // Two or three parts, such as "1:2", are rejected rather than read partially.
            if (delayAfterArray.Length != 1 && delayAfterArray.Length != 4)
            {
                this.logger.LogError("Invalid value for RestartOptions DelayAfter {DelayAfter}", delayAfter);
                timeSpan = default(TimeSpan);
                return false;
            }

            int delayDays = 0;
            int delayHours = 0;
            int delayMinutes = 0;
            int delaySeconds = 0;

            if (delayAfterArray.Length == 1 && delayAfterArray[0] == string.Empty)
            {
                this.logger.LogError("Empty deadline. Assuming zero.");
            }
            else
            {
                // With one part only days is set, so "5" is five days with hours, minutes and
                // seconds left at zero.
                if (!int.TryParse(delayAfterArray[0], out delayDays))
                {
                    this.logger.LogError("Out of range restart options: {DelayAfter}", delayAfter);
                    timeSpan = default(TimeSpan);
                    return false;
                }

                if (delayAfterArray.Length > 1)
                {
                    if (!int.TryParse(delayAfterArray[1], out delayHours) ||
                        !int.TryParse(delayAfterArray[2], out delayMinutes) ||
                        !int.TryParse(delayAfterArray[3], out delaySeconds))
                    {
                        this.logger.LogError("Out of range restart options: {DelayAfter}", delayAfter);
                        timeSpan = default(TimeSpan);
                        return false;
                    }
                }
            }

            // Negative numbers parse successfully, so this check is what rejects "-1"; the 99 cap
            // also bounds days, keeping the constructed TimeSpan well within range.
            if (!EnsureRange(delayDays) || !EnsureRange(delayHours) || !EnsureRange(delayMinutes) || !EnsureRange(delaySeconds))
            {
                timeSpan = default(TimeSpan);
                return false;
            }

            // Hours, minutes and seconds above their usual limits carry over into the larger
            // units, so "0:48:0:0" equals two days.
            timeSpan = new TimeSpan(delayDays, delayHours, delayMinutes, delaySeconds);
            return true;
        }

        /// <summary>
        /// Starts the reboot with the prompt timeout narrowed to int and reports true once the call
        /// returns; only an exception thrown by that call yields false.
        /// </summary>
        private bool RebootNow(uint timeoutValue)
        {
            try
            {
                this.rebootManager.InitiateRebootAsync((int)timeoutValue);
                return true;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error while updating reboot data.");
            }

            return false;
        }

        private async Task<bool> ScheduleRebootAsync(RebootResource rebootResource, TimeSpan rebootTimeSpan)
        {
            var rebootTime = rebootTimeSpan == TimeSpan.MaxValue
                                    ? DateTime.MaxValue.ToUniversalTime()
                                    : DateTime.UtcNow.Add(rebootTimeSpan);

            this.logger.LogDebug("Scheduling reboot for resource : {ResourceType} {Name}, {Time}, {PolicyInfo}", rebootResource.ResourceType, rebootResource.Name,  rebootTime, rebootResource.SystemPromptTimeout);

            try
            {
                // The deadline is stored as a UTC string in the invariant culture, the same format
                // parsed back when comparing against the existing deadline below.
                string deadlineValue = rebootTime.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
                // The per-resource entry is written before the fired-flag check, so a resource
                // asking for a reboot after one was fired still has its entry recorded for later
                // cleanup.
                this.rebootRegistryOperations.CreateRebootRegistry(rebootResource.ResourceId, rebootResource.Name, deadlineValue, rebootResource.ResourceType.ToString());

                // Once a reboot has been fired, no deadline, timeout or reboot is set and the
                // caller gets false.
                if (await this.agentSettingsProvider.GetSettingAsync("RebootManagement.IsRebootFired", false))
                {
                    this.logger.LogDebug("Reboot already fired. Unable to process reboot request.");
                    return false;
                }

                string currentDeadline = await this.agentSettingsProvider.GetSettingAsync("RebootManagement.Deadline", null).ConfigureAwait(false);
                // The agent-wide deadline only moves earlier: it is replaced when absent or later
                // than the new time. For example, an existing deadline 2 hours out and a new
                // request of 30 minutes replaces it. An existing deadline 10 minutes out is kept,
                // and this returns true without touching the timeout or running the evaluator; an
                // unparseable stored deadline is also kept.
                if (string.IsNullOrWhiteSpace(currentDeadline) ||
                    (currentDeadline.TryParseDateToUtc("yyyy-MM-ddTHH:mm:ssZ", out DateTime existingDeadline) && existingDeadline > rebootTime))
                {
                    this.logger.LogDebug("Updated reboot deadline datetime");

                    await this.agentSettingsProvider.SaveAgentSettingAsync(new AgentSettingModel()
                    {
                        Key = "RebootManagement.Deadline",
                        Value = deadlineValue
                    })
                    .ConfigureAwait(false);

                    // A missing or non-positive SystemPromptTimeout defaults to 300; for example
                    // null or -5 gives 300, while 600 stays 600.
                    uint timeoutValue = rebootResource.SystemPromptTimeout == null || rebootResource.SystemPromptTimeout <= 0 ? 300
                    : (uint)rebootResource.SystemPromptTimeout;

                    await this.agentSettingsProvider.SaveAgentSettingAsync(new AgentSettingModel()
                    {
                        Key = "RebootManagement.Timeout",
                        Value = timeoutValue.ToString()
                    })
                    .ConfigureAwait(false);

                    // A zero delay reboots at once and skips the evaluator; any other delay runs
                    // the evaluator after the new deadline and timeout are saved.
                    if (rebootTimeSpan == TimeSpan.Zero)
                    {
                        this.logger.LogDebug("Reboot is required for the resourceType: {Type} resource : {Name} now", rebootResource.ResourceType, rebootResource.Name);
                        return this.RebootNow(timeoutValue);
                    }

                    await this.evaluateReboot.EvaluateAsync().ConfigureAwait(false);
                }

                return true;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error while updating reboot data");
            }

            return false;
        }

        /// <summary>
        /// After an install, asks the registry operations to remove entries using the current boot
        /// time. Only when that reports a removal does it clear the fired flag, recompute the
        /// deadline and return true.
        /// </summary>
        private async Task<bool> HandleInstallCompletedPostRebootAsync()
        {
            try
            {
                DateTime bootTime = this.helper.GetBootTime();
                if (this.rebootRegistryOperations.RemoveRebootedResources(bootTime))
                {
                    // A failure clearing the fired flag is logged on its own so that the deadline
                    // recomputation below still runs.
                    try
                    {
                        if (await this.agentSettingsProvider.GetSettingsAsync("RebootManagement.IsRebootFired").ConfigureAwait(false) != null)
                        {
                            await this.agentSettingsProvider.DeleteAgentSettingAsync("RebootManagement.IsRebootFired").ConfigureAwait(false);
                        }
                    }
                    catch (Exception keyEx)
                    {
                        this.logger.LogError(keyEx, "Unable to delete the key.");
                    }

                    await this.UpdateRebootDeadlineAsync().ConfigureAwait(false);

                    return true;
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error while updating reboot data.");
            }

            return false;
        }

        /// <summary>
        /// Removes the app's and its dependencies' entries; when none were found it returns false
        /// without changing settings. Here a failure clearing the fired flag skips the deadline
        /// update and returns false, unlike the install-completed path.
        /// </summary>
        private async Task<bool> HandleAppAbortPostRebootAsync(ApplicationData applicationData)
        {
            try
            {
                if (!this.RemoveCancelledAppFromRegistry(applicationData))
                {
                    this.logger.LogDebug("Reboot entry not found to be cancelled.");
                    return false;
                }

                if (await this.agentSettingsProvider.GetSettingsAsync("RebootManagement.IsRebootFired").ConfigureAwait(false) != null)
                {
                    await this.agentSettingsProvider.DeleteAgentSettingAsync("RebootManagement.IsRebootFired").ConfigureAwait(false);
                }

                await this.UpdateRebootDeadlineAsync().ConfigureAwait(false);

                return true;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error while updating reboot data.");
            }

            return false;
        }

        /// <summary>
        /// Recomputes the agent-wide deadline only if one is currently set: it is overwritten with
        /// the deadline the registry entries yield, or all reboot settings are deleted when they
        /// yield none. The evaluator then runs whether or not a deadline existed. Errors are logged
        /// and not rethrown, so callers still report true.
        /// </summary>
        private async Task UpdateRebootDeadlineAsync()
        {
            try
            {
                string existingDeadline = await this.agentSettingsProvider.GetSettingAsync("RebootManagement.Deadline", null).ConfigureAwait(false);
                if (!string.IsNullOrWhiteSpace(existingDeadline))
                {
                    this.logger.LogDebug("Old Deadline String: {OldDeadlineString}", existingDeadline);

                    string deadlineFromRegistryEntries = this.rebootRegistryOperations.GetDeadlineFromRegistry();

                    if (!string.IsNullOrEmpty(deadlineFromRegistryEntries))
                    {
                        await this.agentSettingsProvider.SaveAgentSettingAsync(new AgentSettingModel()
                        {
                            Key = "RebootManagement.Deadline",
                            Value = deadlineFromRegistryEntries
                        })
                        .ConfigureAwait(false);
                    }
                    else
                    {
                        await this.rebootManager.DeleteRebootSettingsAsync().ConfigureAwait(false);
                    }
                }

                await this.evaluateReboot.EvaluateAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error while updating reboot deadline data.");
            }
        }

        /// <summary>
        /// Removes the entry for the product code and for each dependency; the result is true if
        /// any single removal reported true, and null dependencies count as an empty list.
        /// </summary>
        private bool RemoveCancelledAppFromRegistry(ApplicationData applicationData)
        {
            if (applicationData == null)
            {
                return false;
            }

            bool hasRemovedReboot = this.rebootRegistryOperations.RemoveRebootRegistry(applicationData.ProductCode);

            foreach (string dependencies in applicationData.Dependencies ?? Enumerable.Empty<string>())
            {
                // The non-short-circuit |= keeps removal running for every dependency even after
                // an earlier one already succeeded.
                hasRemovedReboot |= this.rebootRegistryOperations.RemoveRebootRegistry(dependencies);
            }

            return hasRemovedReboot;
        }
    }
}
