/*
 * Maps the engine's WorkflowInProgressEvent to a Progress event with status InProgress and
 * publishes it, carrying the context identifier and workflow Uuid. The onboarding subscriber
 * ignores this status, so among the subscribers here only the registry one can act on it. The
 * publisher's bool result is discarded, and subscriber exceptions are caught inside the publisher.
 */
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Publishers;
using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Workflow;
using LanvaRen.UEM.WorkflowEngine;
using LanvaRen.UEM.WorkflowEngine.Interfaces;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow
{
    public class WorkflowInProgressEventHandler : IWorkflowEventHandler<WorkflowInProgressEvent>
    {
        private readonly ILogger<WorkflowInProgressEventHandler> logger;
        private readonly IWorkflowEventPublisher workflowEventPublisher;

        public WorkflowInProgressEventHandler(ILogger<WorkflowInProgressEventHandler> logger, IWorkflowEventPublisher workflowEventPublisher)
        {
            this.logger = logger;
            this.workflowEventPublisher = workflowEventPublisher;
        }

        public async Task HandleAsync(WorkflowInProgressEvent message)
        {
            logger.LogDebug("Received '{EventType}' : {@EventData}", nameof(WorkflowInProgressEvent), message);

            await workflowEventPublisher.PublishWorkflowProgressEventAsync(message.ContextIdentifier, message.WorkflowUuid, WorkflowStatus.InProgress).ConfigureAwait(false);
        }
    }
}
