/*
 * Contract for handling a workflow event through the registry; the handler returns a bool result.
 */
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using LanvaRen.UEM.WorkflowEngine;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Subscribers.Registry
{
    public interface IRegistrySubscriberEventHandler
    {
        Task<bool> HandleWorkflowEventForRegistryAsync(WorkflowEvent workflowEvent);
    }
}
