/*
 * Contract for publishing a typed workflow step message, or a sync message for the step with a
 * given correlation id.
 */
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using System;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Workflow.StepExecutors
{
    public interface IWorkflowMessagePublisher
    {
        Task PublishWorkflowStepMessageAsync<T>(T message) where T : IWorkflowStepEventMessage;

        Task PublishSyncMessageForWorkflowStepAsync(Guid correlationId);
    }
}
