/*
 * Contract for starting workflows at startup for a device or after a sleep time, resetting
 * workflow threads, including for reassignment, and pausing or resuming workflow schedules for
 * given resource actions and device settings; pause and resume report a bool.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Models;
namespace VELVEREN.Win32.TaskScheduler.Workflow
{
    public interface IWorkflowInitializer
    {
        Task InitializeStartupWorkflowsAsync(Guid deviceUuid);
        Task InitializeWorkflowsAsync(TimeSpan sleepTime);
        Task ResetWorkflowThreadsAsync();
        Task ResetWorkflowThreadsForReassignmentAsync();
        Task<bool> PauseWorkflowSchedulesAsync(List<ResourceAction> resourceActions, DeviceSettings deviceSettings);
        Task<bool> ResumeWorkflowScheduleIfPausedAsync(List<ResourceAction> resourceActions, DeviceSettings deviceSettings);
    }
}
