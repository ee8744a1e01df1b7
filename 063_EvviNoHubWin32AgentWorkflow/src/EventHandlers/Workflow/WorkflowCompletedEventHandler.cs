/*
 * Turns the workflow engine's WorkflowCompletedEvent into a Progress event with status Completed,
 * carrying the context identifier and workflow Uuid across. It publishes that event through
 * IWorkflowEventPublisher and discards the publisher's bool result. The publisher catches
 * subscriber exceptions, so a subscriber failure does not propagate back to the engine from here.
 */
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Publishers;
using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Workflow;
using LanvaRen.UEM.WorkflowEngine;
using LanvaRen.UEM.WorkflowEngine.Interfaces;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow
{
    public class WorkflowCompletedEventHandler : IWorkflowEventHandler<WorkflowCompletedEvent>
    {
        private readonly ILogger<WorkflowCompletedEventHandler> logger;
        private readonly IWorkflowEventPublisher workflowEventPublisher;

        public WorkflowCompletedEventHandler(ILogger<WorkflowCompletedEventHandler> logger, IWorkflowEventPublisher workflowEventPublisher)
        {
            this.logger = logger;
            this.workflowEventPublisher = workflowEventPublisher;
        }

        public async Task HandleAsync(WorkflowCompletedEvent message)
        {
            logger.LogDebug("Received '{EventType}' : {@EventData}", nameof(WorkflowCompletedEvent), message);
            await workflowEventPublisher
                .PublishWorkflowProgressEventAsync(message.ContextIdentifier, message.WorkflowUuid, WorkflowStatus.Completed);
        }
    }
}
