/*
 * Maps the engine's WorkflowFailedEvent to a Progress event with status Failed, and logs it as a
 * warning where the other workflow handlers log at debug. The publisher's task is returned
 * directly instead of being awaited, so the caller's await covers publication. The bool inside is
 * not visible through the returned Task.
 */
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Publishers;
using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Workflow;
using LanvaRen.UEM.WorkflowEngine;
using LanvaRen.UEM.WorkflowEngine.Interfaces;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow
{
    public class WorkflowFailedEventHandler : IWorkflowEventHandler<WorkflowFailedEvent>
    {
        private readonly ILogger<WorkflowFailedEventHandler> logger;
        private readonly IWorkflowEventPublisher workflowEventPublisher;

        public WorkflowFailedEventHandler(ILogger<WorkflowFailedEventHandler> logger, IWorkflowEventPublisher workflowEventPublisher)
        {
            this.logger = logger;
            this.workflowEventPublisher = workflowEventPublisher;
        }

        public Task HandleAsync(WorkflowFailedEvent message)
        {
            logger.LogWarning("Received '{EventType}' : {@EventData}", nameof(WorkflowFailedEvent), message);
            return workflowEventPublisher
                .PublishWorkflowProgressEventAsync(message.ContextIdentifier, message.WorkflowUuid, WorkflowStatus.Failed);
        }
    }
}
