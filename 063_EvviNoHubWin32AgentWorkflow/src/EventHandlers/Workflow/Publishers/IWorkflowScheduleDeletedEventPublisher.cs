/*
 * Contract for announcing that a workflow schedule was deleted; the step name argument is
 * optional.
 */
using System.Threading.Tasks;
using System;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Publishers
{
    public interface IWorkflowScheduleDeletedEventPublisher
    {
        Task<bool> WorkflowScheduleDeletedAsync(Guid workflowUuid, string stepName = null);
    }
}
