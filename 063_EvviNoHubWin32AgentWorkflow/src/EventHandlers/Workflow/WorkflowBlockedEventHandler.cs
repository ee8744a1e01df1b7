/*
 * Passes a blocked-workflow notification on. When the workflow engine delivers a
 * WorkflowBlockedEvent, the handler logs the whole event at debug level. It then has the injected
 * publisher send a progress event with the event's context identifier and workflow UUID and the
 * status HookBlocked. Nothing is kept between calls.
 */
using LanvaRen.UEM.WorkflowEngine;
using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Workflow;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Publishers;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow
{
    public class WorkflowBlockedEventHandler : IWorkflowEventHandler<WorkflowBlockedEvent>
    {
        private readonly ILogger<WorkflowBlockedEventHandler> logger;
        private readonly IWorkflowEventPublisher workflowEventPublisher;

        public WorkflowBlockedEventHandler(ILogger<WorkflowBlockedEventHandler> logger, IWorkflowEventPublisher workflowEventPublisher)
        {
            this.logger = logger;
            this.workflowEventPublisher = workflowEventPublisher;
        }

        public async Task HandleAsync(WorkflowBlockedEvent message)
        {
            this.logger.LogDebug("Received '{EventType}' : {@EventData}", nameof(WorkflowBlockedEvent), message);
            // The publisher's task is awaited, so HandleAsync completes only after publishing
            // ends, and a publish failure reaches the caller. ConfigureAwait(false) lets the rest
            // run on any thread.
            await this.workflowEventPublisher.PublishWorkflowProgressEventAsync(message.ContextIdentifier, message.WorkflowUuid, WorkflowStatus.HookBlocked).ConfigureAwait(false);
        }
    }
}
