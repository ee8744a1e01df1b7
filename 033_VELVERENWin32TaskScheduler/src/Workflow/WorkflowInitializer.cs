using LanvaRen.UEM.DesiredStateManagement.Entity;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Win32Agent.Common;
using Microsoft.Extensions.Logging;
using VELVEREN.Win32.TaskScheduler.Workflow.Triggers;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;

namespace VELVEREN.Win32.TaskScheduler.Workflow
{
    /// <summary>
    /// Starts, pauses, resumes and resets the workflow step scheduler and the workflow triggers.
    /// </summary>
    public class WorkflowInitializer : IWorkflowInitializer
    {
        private readonly IWorkflowStepScheduler workflowStepScheduler;
        private readonly IWorkflowScheduleTriggerManager workflowScheduleTriggerManager;
        private readonly IWorkflowEventTriggerManager workflowEventTriggerManager;
        private readonly IDeviceSettingsProvider deviceSettingsProvider;
        private readonly ILogger<WorkflowInitializer> logger;
        private CancellationTokenSource eventManagerCancellation;

        public WorkflowInitializer(IWorkflowStepScheduler workflowStepScheduler, IWorkflowScheduleTriggerManager workflowScheduleTriggerManager,
            IWorkflowEventTriggerManager workflowEventTriggerManager, IDeviceSettingsProvider deviceSettingsProvider, ILogger<WorkflowInitializer> logger)
        {
            this.workflowStepScheduler = workflowStepScheduler;
            this.workflowScheduleTriggerManager = workflowScheduleTriggerManager;
            this.workflowEventTriggerManager = workflowEventTriggerManager;
            this.deviceSettingsProvider = deviceSettingsProvider;
            this.logger = logger;
        }

        public Task InitializeStartupWorkflowsAsync(Guid deviceUuid)
        {
            return this.workflowScheduleTriggerManager.InitStartupTriggersAsync(deviceUuid);
        }

        public async Task InitializeWorkflowsAsync(TimeSpan sleepTime)
        {
            logger.LogInformation("Initializing workflows");
            await this.workflowStepScheduler.ScheduleWorkflowStepsAsync().ConfigureAwait(false);
            var deviceSettings = await this.deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);
            await this.workflowScheduleTriggerManager.InitScheduledAndEventTriggersAsync(deviceSettings).ConfigureAwait(false);
            this.eventManagerCancellation?.Cancel();
            var cancellation = this.eventManagerCancellation = new CancellationTokenSource();
            Task.Run(() => this.workflowEventTriggerManager.StartEventManagerAsync(deviceSettings, sleepTime, cancellation.Token)).Forget();
        }

        public async Task ResetWorkflowThreadsAsync()
        {
            logger.LogInformation("Resetting workflow threads");
            this.eventManagerCancellation?.Cancel();
            this.workflowEventTriggerManager.StopEventManager();
            await this.workflowStepScheduler.UnScheduleWorkflowStepsAsync().ConfigureAwait(false);
        }

        public async Task ResetWorkflowThreadsForReassignmentAsync()
        {
            // The event loop is only cancelled here, not stopped for good: the workflows start again
            // after the reassignment.
            logger.LogInformation("Resetting workflow threads for reassignment");
            this.eventManagerCancellation?.Cancel();
            await this.workflowStepScheduler.UnScheduleWorkflowStepsAsync().ConfigureAwait(false);
        }

        public async Task<bool> PauseWorkflowSchedulesAsync(List<ResourceAction> resourceActions, DeviceSettings deviceSettings)
        {
            var paused = true;
            foreach (var resourceAction in resourceActions)
            {
                paused &= await this.workflowScheduleTriggerManager.PauseScheduleAndEventTriggersAsync(resourceAction.ResourceUuid).ConfigureAwait(false);
            }

            return paused;
        }

        public async Task<bool> ResumeWorkflowScheduleIfPausedAsync(List<ResourceAction> resourceActions, DeviceSettings deviceSettings)
        {
            var resumed = true;
            foreach (var resourceAction in resourceActions)
            {
                resumed &= await this.workflowScheduleTriggerManager.ResumeTriggerSchedulesIfPausedAsync(resourceAction.ResourceUuid, deviceSettings).ConfigureAwait(false);
            }

            return resumed;
        }
    }
}
