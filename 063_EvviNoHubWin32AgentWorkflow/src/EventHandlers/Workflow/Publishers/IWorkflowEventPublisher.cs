/*
 * Contract for publishing workflow events: a general event, a progress event that carries the
 * engine's workflow status, a sync event and an error event. Each method returns a bool result.
 */
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using LanvaRen.UEM.WorkflowEngine;
using System;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Publishers
{
    public interface IWorkflowEventPublisher
    {
        Task<bool> PublishWorkflowEventAsync(WorkflowEvent workflowEvent);
        
        Task<bool> PublishWorkflowProgressEventAsync(Guid contextIdentifier, Guid workflowUuid, LanvaRen.UEM.WorkflowEngine.WorkflowStatus workflowStatus);

        Task<bool> PublishWorkflowSyncEventAsync(Guid contextIdentifier, Guid workflowUuid);

        Task<bool> PublishWorkflowErrorEventAsync();
    }
}
