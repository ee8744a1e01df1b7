/*
 * Contract for workflow triggers: setting up scheduled, event and startup triggers, adding or
 * removing one workflow's triggers by its Guid, and pausing or resuming them, with pause and
 * resume returning a bool.
 */
using System;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Models;

namespace VELVEREN.Win32.TaskScheduler.Workflow.Triggers
{
    public interface IWorkflowScheduleTriggerManager
    {
        Task InitScheduledAndEventTriggersAsync(DeviceSettings workflowDeviceSettings);
        Task InitStartupTriggersAsync(Guid deviceUuid);
        Task AddTriggersForWorkflowAsync(Guid workflowUuid);
        Task RemoveTriggersForWorkflowAsync(Guid workflowUuid);
        Task<bool> PauseScheduleAndEventTriggersAsync(Guid workflowUuid);
        Task<bool> ResumeTriggerSchedulesIfPausedAsync(Guid workflowUuid, DeviceSettings workflowDeviceSettings);
    }
}
