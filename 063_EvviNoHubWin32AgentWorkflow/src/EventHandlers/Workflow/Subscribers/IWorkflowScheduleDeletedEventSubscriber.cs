/*
 * Contract for reacting to a deleted workflow schedule, identified by its workflow UUID and step
 * name.
 */
using System.Threading.Tasks;
using System;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Subscribers
{
    public interface IWorkflowScheduleDeletedEventSubscriber
    {
        Task HandleWorkflowScheduleDeletedEventAsync(Guid workflowUuid, string stepName);
    }
}
