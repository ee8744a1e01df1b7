/*
 * Contract for a subscriber that handles one workflow event and returns a bool result.
 */
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Subscribers
{
    public interface IWorkflowEventSubscriber
    {
        Task<bool> HandleWorkflowEventAsync(WorkflowEvent workflowEvent);
    }
}
