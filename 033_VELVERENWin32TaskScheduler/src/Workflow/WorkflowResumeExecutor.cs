using LanvaRen.UEM.DesiredStateManagement.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.DSM;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;

namespace VELVEREN.Win32.TaskScheduler.Workflow
{
    /// <summary>
    /// Resumes the paused schedules and event triggers of the workflows the resource actions name.
    /// </summary>
    public class WorkflowResumeExecutor : IWorkflowResumeExecutor
    {
        private readonly IWorkflowInitializer workflowInitializer;
        private readonly IDeviceSettingsProvider deviceSettingsProvider;

        public WorkflowResumeExecutor(IWorkflowInitializer workflowInitializer, IDeviceSettingsProvider deviceSettingsProvider)
        {
            this.workflowInitializer = workflowInitializer;
            this.deviceSettingsProvider = deviceSettingsProvider;
        }

        public async Task<IReadOnlyCollection<ResourceActionResult>> ExecuteAsync(IReadOnlyCollection<ResourceAction> resourceActions, Guid deviceUuid, Guid userUuid, Dictionary<string, string> resourceMetadata)
        {
            var deviceSettings = await this.deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);
            var isSuccessful = await this.workflowInitializer.ResumeWorkflowScheduleIfPausedAsync(resourceActions.ToList(), deviceSettings).ConfigureAwait(false);
            return resourceActions.Select(action => new ResourceActionResult
            {
                ResourceAction = action,
                IsSuccessful = isSuccessful,
                ActionStatus = isSuccessful ? ResourceActionStatus.SUCCESS : ResourceActionStatus.FAILED
            }).ToList();
        }
    }
}
