/*
 * Contract for an event-driven workflow trigger manager: an async start taking device settings, a
 * sleep time and cancellation, job insertion by event type with optional event data, and a stop.
 */
using VELVEREN.Win32.Agent.Entity;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Models;

namespace VELVEREN.Win32.TaskScheduler.Workflow.Triggers
{
    public interface IWorkflowEventTriggerManager
    {
        Task StartEventManagerAsync(DeviceSettings deviceSettings, System.TimeSpan sleepTime, CancellationToken cancellation);
        void InsertJobToEventManager(EventType eventType);
        void InsertJobToEventManager(EventType eventType, string eventData);
        void StopEventManager();
    }
}
