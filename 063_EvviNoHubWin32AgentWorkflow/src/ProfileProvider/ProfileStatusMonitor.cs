/*
 * Tracks pending profile install and uninstall steps and completes them once the Windows
 * provisioning node cache in HKLM shows the expected state. Schedule saves a Pending scheduler
 * row, puts the JSON-wrapped message in an in-memory store and starts a registry monitor on the
 * node cache key. Each registry change, and each call to RemoveInstalledProfilesAsync, rescans the
 * store and reads every profile's ExpectedValue, first from the device node path and then from the
 * logged-in user's path. Steps whose goal is met are removed from both the scheduler and the
 * store, then announced as success events after the lock is released. The monitor and the
 * semaphore are static, so all instances share them.
 */
using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps.Schedule;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.RegistryMonitor;
using Core.Business;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Workflow.Scheduler;

namespace EvviNo.Hub.Win32Agent.Workflow.ProfileProvider
{
    public sealed class ProfileStatusMonitor : IProfileStatusMonitor
    {
        /// <summary>
        /// Static, so every instance shares one monitor. Start builds it only while it is null, and
        /// Stop sets it back to null so that a later Start can build a fresh one.
        /// </summary>
        private static IRegistryMonitor nodeCacheRegistryMonitor;
        private readonly IEventPublisher eventPublisher;
        private readonly ILogger<ProfileStatusMonitor> logger;
        private readonly IScheduler scheduler;
        /// <summary>
        /// Keyed by workflow UUID + step name + message type name, and holds the ScheduleWrapper
        /// for each pending profile step; both scans enumerate it under profilesScheduledLock.
        /// </summary>
        private readonly IInMemoryProfileScheduleEventStore inmemoryProfileScheduleEvents;
        private readonly IRegistryManager registryManager;
        private readonly IHelper helper;
        private readonly ISchedulerProvider profileSchedulerProvider;
        private readonly IAsyncDelayer asyncDelayer;

        public ProfileStatusMonitor(
            ISchedulerProvider profileSchedulerProvider,
            IRegistryManager registryManager,
            IEventPublisher eventPublisher,
            ILogger<ProfileStatusMonitor> logger,
            IHelper helper,
            IScheduler scheduler,
            IInMemoryProfileScheduleEventStore inmemoryProfileScheduleEvents,
            IAsyncDelayer asyncDelayer)
        {
            this.eventPublisher = eventPublisher;
            this.logger = logger;
            this.registryManager = registryManager;
            this.profileSchedulerProvider = profileSchedulerProvider;
            this.helper = helper;
            this.scheduler = scheduler;
            this.inmemoryProfileScheduleEvents = inmemoryProfileScheduleEvents;
            this.asyncDelayer = asyncDelayer;
        }

        public void Start()
        {
            if (nodeCacheRegistryMonitor == null)
            {
                // The key is created first if it is absent, so the monitor always has an existing
                // key to watch.
                this.CreateNodeCacheRegistryKey("SOFTWARE\\Microsoft\\Provisioning\\NodeCache\\CSP");

                nodeCacheRegistryMonitor = new RegistryMonitor(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Provisioning\\NodeCache\\CSP");
                // The handlers belong to the instance that created the monitor, so that instance's
                // store, scheduler and publisher serve every change until Stop clears the static
                // field.
                nodeCacheRegistryMonitor.RegistryChanged += this.OnProfileStatusChanged;
                nodeCacheRegistryMonitor.Error += this.OnProfileStatusMonitorError;
                nodeCacheRegistryMonitor.Start();
                this.logger.LogDebug("Profile Status Monitor Started.");
            }
        }

        /// <summary>
        /// Also called by the error handler. After that, monitoring resumes only when Start runs
        /// again, for example through the next Schedule.
        /// </summary>
        public void Stop()
        {
            nodeCacheRegistryMonitor?.Stop();
            nodeCacheRegistryMonitor = null;
            this.logger.LogDebug("Profile Status Monitor Stopped.");
        }

        /// <summary>
        /// Returns true once the step is both persisted and held in memory; any exception along the
        /// way is logged and gives false. Holding the lock keeps a concurrent scan from seeing the
        /// store half-updated.
        /// </summary>
        public async Task<bool> Schedule(IWorkflowStepScheduleMessage scheduleMessage, TimeSpan delaySpan)
        {
            try
            {
                this.logger.LogInformation("Scheduling Profile step {@ScheduleMessage}", scheduleMessage);
                await profilesScheduledLock.WaitAsync().ConfigureAwait(false);
                string messageTypeName = scheduleMessage.GetType().FullName;
                // The key is a plain concatenation: the workflow UUID text, then the step name,
                // then the full type name. Two schedules for the same workflow, step and message
                // type therefore produce the same key.
                string key = scheduleMessage.WorkflowUuid.ToString() + scheduleMessage.StepName + messageTypeName;
                // The wrapper keeps the concrete type name next to the JSON body; both scans here
                // always read the body back as ProfileSchedule.
                ScheduleWrapper scheduleWrapper = new ScheduleWrapper
                {
                    Type = scheduleMessage.GetType().FullName,
                    Body = JsonConvert.SerializeObject(scheduleMessage)
                };
                // Saved as Pending and due immediately. ActionAndContext holds the serialised
                // wrapper, so its Body field is a JSON string nested inside JSON.
                SchedulerModel profileScheduler = new SchedulerModel()
                {
                    Uuid = scheduleMessage.WorkflowUuid,
                    ActionAndContext = JsonConvert.SerializeObject(scheduleWrapper),
                    State = SchedulerState.Pending,
                    StepName = scheduleMessage.StepName,
                    NextRunTime = DateTime.Now,
                    StepScheduleMessageTypeName = messageTypeName
                };
                await this.profileSchedulerProvider.AddOrUpdateAsync(profileScheduler).ConfigureAwait(false);
                this.inmemoryProfileScheduleEvents.AddProfileSchedule(key, scheduleWrapper);
                // Starting here means monitoring begins with the first scheduled step and resumes
                // after an error stopped it; when the monitor is already running, Start does
                // nothing.
                this.Start();
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Failed to schedule Profile step : {@ScheduleMessage}", scheduleMessage);
                return false;
            }
            finally
            {
                profilesScheduledLock.Release();
            }
            return true;
        }

        /// <summary>
        /// Runs the same scan as a registry change, but without the initial delay. Each entry has
        /// its own try, so an entry that fails to deserialise or to be checked is logged and the
        /// remaining entries are still processed.
        /// </summary>
        public async Task RemoveInstalledProfilesAsync()
        {
            IList<IWorkflowStepScheduleMessage> profileScheduleMessages = new List<IWorkflowStepScheduleMessage>();
            await profilesScheduledLock.WaitAsync().ConfigureAwait(false);
            try
            {
                foreach (ScheduleWrapper scheduleWrapper in this.inmemoryProfileScheduleEvents.Select(item => item.Value))
                {
                    try
                    {
                        ProfileSchedule profileScheduleMessage = JsonConvert.DeserializeObject<ProfileSchedule>(scheduleWrapper.Body);
                        bool isProfileInstalled = await this.IsProfileInstalledAsync(profileScheduleMessage).ConfigureAwait(false);
                        bool stepShouldBeRemoved = false;
                        // An install step is finished when the profile is present at the expected
                        // version or newer; an uninstall step is finished when the profile is
                        // absent or older. CompareProfileVersions makes that judgement.
                        if (isProfileInstalled && !profileScheduleMessage.IsUninstallAction)
                        {
                            this.logger.LogDebug("Deleting profile schedule for {@ScheduleWrapper} because its already installed", scheduleWrapper);
                            stepShouldBeRemoved = true;
                        }
                        else if (!isProfileInstalled && profileScheduleMessage.IsUninstallAction)
                        {
                            this.logger.LogDebug("Deleting profile schedule for {@ScheduleWrapper} because its already removed", scheduleWrapper);
                            stepShouldBeRemoved = true;
                        }
                        if (stepShouldBeRemoved)
                        {
                            // The step is removed from the persisted scheduler and from the
                            // in-memory store, then collected for a success event.
                            await scheduler.RemoveAsync(profileScheduleMessage.WorkflowUuid, profileScheduleMessage.StepName).ConfigureAwait(false);
                            inmemoryProfileScheduleEvents.Remove(profileScheduleMessage.WorkflowUuid, profileScheduleMessage.StepName);
                            profileScheduleMessages.Add(profileScheduleMessage);
                        }
                    }
                    catch (Exception exception)
                    {
                        this.logger.LogError(exception, "Failed to delete Profile step if necessary: {@ScheduleMessage}", scheduleWrapper);
                    }
                }
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Error occurred while removing installed profiles.");
            }
            finally
            {
                profilesScheduledLock.Release();
            }
            // Events are published only after the lock is released, so publishing never holds up
            // Schedule or a concurrent scan.
            this.PublishWorkflowStepSuccessEvents(profileScheduleMessages);
        }

        /// <summary>
        /// Runs on each change notification from the registry monitor. One try covers the whole
        /// loop, so an exception for any entry is logged and ends the scan for the entries after
        /// it.
        /// </summary>
        public async void OnProfileStatusChanged(object sender, EventArgs e)
        {
            IList<IWorkflowStepScheduleMessage> profileScheduleMessages = new List<IWorkflowStepScheduleMessage>();
            this.logger.LogDebug("Profile Registry changed");
            // Waits one second before taking the lock, so the scan reads the node cache as it
            // stands after that pause rather than at the moment of the first change.
            await asyncDelayer.DelayAsync(TimeSpan.FromMilliseconds(1000)).ConfigureAwait(false);
            await profilesScheduledLock.WaitAsync().ConfigureAwait(false);
            try
            {
                foreach (KeyValuePair<string, ScheduleWrapper> item in this.inmemoryProfileScheduleEvents)
                {
                    ProfileSchedule profileScheduleMessage = JsonConvert.DeserializeObject<ProfileSchedule>(item.Value.Body);
                    bool isProfileInstalled = await this.IsProfileInstalledAsync(profileScheduleMessage).ConfigureAwait(false);
                    bool stepShouldBeRemoved = false;
                    if (isProfileInstalled && !profileScheduleMessage.IsUninstallAction)
                    {
                        stepShouldBeRemoved = true;
                    }
                    else if (!isProfileInstalled && profileScheduleMessage.IsUninstallAction)
                    {
                        stepShouldBeRemoved = true;
                    }

                    if (stepShouldBeRemoved)
                    {
                        await scheduler.RemoveAsync(profileScheduleMessage.WorkflowUuid, profileScheduleMessage.StepName).ConfigureAwait(false);
                        inmemoryProfileScheduleEvents.Remove(profileScheduleMessage.WorkflowUuid, profileScheduleMessage.StepName);
                        profileScheduleMessages.Add(profileScheduleMessage);
                    }
                }
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Error occurred while handling profile status change.");
            }
            finally
            {
                profilesScheduledLock.Release();
            }
            this.PublishWorkflowStepSuccessEvents(profileScheduleMessages);
        }

        /// <summary>
        /// Stops and discards the monitor without retrying; monitoring resumes only on a later
        /// Start, such as the one inside Schedule.
        /// </summary>
        private void OnProfileStatusMonitorError(object sender, System.IO.ErrorEventArgs e)
        {
            this.Stop();
            this.logger.LogError("Error while monitoring registry path  {NodeCacheRootPath}", "SOFTWARE\\Microsoft\\Provisioning\\NodeCache\\CSP");
        }

        /// <summary>
        /// The device-wide node path is checked first; the current user's path is tried only when
        /// the device check gives false.
        /// </summary>
        private async Task<bool> IsProfileInstalledAsync(IWorkflowStepScheduleMessage scheduleMessage)
        {
            bool isDeviceProfileInstalled = IsDeviceProfileInstalled(scheduleMessage);
            if (!isDeviceProfileInstalled)
            {
                isDeviceProfileInstalled = await this.IsUserProfileInstalledAsync(scheduleMessage).ConfigureAwait(false);
            }
            return isDeviceProfileInstalled;
        }

        /// <summary>
        /// Reads ExpectedValue under the device LanvaRenMDM node named by the profile UUID. Any
        /// message that is not a ProfileSchedule, or a blank value, gives false.
        /// </summary>
        private bool IsDeviceProfileInstalled(IWorkflowStepScheduleMessage scheduleMessage)
        {
            if (scheduleMessage is ProfileSchedule)
            {
                ProfileSchedule profileScheduleMessage = scheduleMessage as ProfileSchedule;
                string installedProfileVersion = this.registryManager.GetLocalMachineSettingValueWith64Bit(
                                $"SOFTWARE\\Microsoft\\Provisioning\\NodeCache\\CSP\\Device\\LanvaRenMDM\\Nodes\\{profileScheduleMessage.ProfileUuid}",
                                "ExpectedValue");
                if (!string.IsNullOrWhiteSpace(installedProfileVersion))
                {
                    this.logger.LogDebug("Found Profile {ProfileUuid} with Version {installedVersion} in Device NodeCache Registry and expected version is {Version}",
                        profileScheduleMessage.ProfileUuid, installedProfileVersion, profileScheduleMessage.Version);
                    return CompareProfileVersions(installedProfileVersion, profileScheduleMessage.Version);
                }
            }
            return false;
        }

        private async Task<bool> IsUserProfileInstalledAsync(IWorkflowStepScheduleMessage scheduleMessage)
        {
            if (scheduleMessage is ProfileSchedule)
            {
                // Without a logged-in user SID there is no user node path to read, so the user
                // check answers false.
                string loggedInUserSid = await this.helper.GetCurrentUserSidAsync().ConfigureAwait(false);
                if (string.IsNullOrWhiteSpace(loggedInUserSid))
                {
                    return false;
                }

                ProfileSchedule profileScheduleMessage = scheduleMessage as ProfileSchedule;
                string installedProfileVersion = this.registryManager.GetLocalMachineSettingValueWith64Bit(
                                $"SOFTWARE\\Microsoft\\Provisioning\\NodeCache\\CSP\\{loggedInUserSid}\\LanvaRenMDM\\Nodes\\{profileScheduleMessage.ProfileUuid}",
                                "ExpectedValue");
                if (!string.IsNullOrWhiteSpace(installedProfileVersion))
                {
                    this.logger.LogDebug("Found Profile {ProfileUuid} with Version {installedVersion} in NodeCache Registry and expected version is {Version}",
                        profileScheduleMessage.ProfileUuid, installedProfileVersion, profileScheduleMessage.Version);
                    return CompareProfileVersions(installedProfileVersion, profileScheduleMessage.Version);
                }
            }
            return false;
        }

        /// <summary>
        /// Treats both strings as integers: true when the installed value parses to a positive
        /// number not below the expected one. For example, installed "3" with expected "2" gives
        /// true, and "2" with "3" gives false. "abc" parses to 0 and gives false. An expected value
        /// that cannot be parsed becomes 0, so any positive installed value passes.
        /// </summary>
        private bool CompareProfileVersions(string installedProfileVersion, string expectedProfileVersion)
        {
            if (string.IsNullOrWhiteSpace(installedProfileVersion))
            {
                return false;
            }
            int.TryParse(installedProfileVersion, out int installedVersion);
            int.TryParse(expectedProfileVersion, out int expectedVersion);
            return installedVersion > 0 && !(installedVersion < expectedVersion);
        }

        /// <summary>
        /// Each event goes out on a thread-pool task that is not awaited, so this method returns
        /// before publishing ends. A faulted publish is logged by the OnlyOnFaulted continuation,
        /// not by the catch below.
        /// </summary>
        private void PublishWorkflowStepSuccessEvents(IList<IWorkflowStepScheduleMessage> profileScheduleMessages)
        {
            try
            {
                foreach (IWorkflowStepScheduleMessage profileScheduleMessage in profileScheduleMessages)
                {
                    this.logger.LogInformation("The Profile Step {StepName} of workflow {WorkflowUuid} completed moving on to next step. Message : {Reason}",
                          profileScheduleMessage.StepName, profileScheduleMessage.WorkflowUuid, "Profile installed successfully ");
                    Task.Run(() =>
                    {
                        return this.eventPublisher.PublishWorkflowStepEventAsync(new WorkflowStepSuccessEvent(profileScheduleMessage.StepName, profileScheduleMessage.WorkflowUuid, profileScheduleMessage.ContextIdentifier, profileScheduleMessage.CorrelationId));
                    }).ContinueWith(t => this.logger.LogError(t.Exception, t.Exception.Message), TaskContinuationOptions.OnlyOnFaulted);
                }
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Publish workflow step success events failed.");
            }
        }

        /// <summary>
        /// Opens the LocalMachine base key in the 64-bit view on a 64-bit OS, otherwise in the
        /// 32-bit view. The subkey is created only when opening it for writing returns null, and
        /// the handle from CreateSubKey is disposed at once.
        /// </summary>
        private void CreateNodeCacheRegistryKey(string nodeCacheKeyPath)
        {
            RegistryView registryView = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 :
                RegistryView.Registry32;
            using (RegistryKey currentUserRegistryKey = this.registryManager.OpenBaseKey(RegistryHive.LocalMachine, registryView))
            using (RegistryKey nodeCacheRegistryKey = this.registryManager.OpenSubKey(currentUserRegistryKey, nodeCacheKeyPath, true))
            {
                if (nodeCacheRegistryKey == null)
                {
                    this.registryManager.CreateSubKey(currentUserRegistryKey, nodeCacheKeyPath)?.Dispose();
                }
            }
        }

        // Semaphore to ensure atomic operation of Schedule and On Profile Status change
        private static SemaphoreSlim profilesScheduledLock = new SemaphoreSlim(1, 1);
    }
}
