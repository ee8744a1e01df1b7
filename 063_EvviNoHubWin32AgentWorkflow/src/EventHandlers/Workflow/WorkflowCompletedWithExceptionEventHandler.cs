/*
 * Maps the engine's WorkflowCompletedWithExceptionEvent to a Progress event with status Error
 * rather than Completed. The onboarding subscriber reacts only to Completed and Failed, so this
 * event never triggers its sync. The publisher's bool result is discarded, and subscriber
 * exceptions are already caught inside the publisher.
 */
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Publishers;
using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Workflow;
using LanvaRen.UEM.WorkflowEngine;
using LanvaRen.UEM.WorkflowEngine.Interfaces;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow
{
    public class WorkflowCompletedWithExceptionEventHandler : IWorkflowEventHandler<WorkflowCompletedWithExceptionEvent>
    {
        private readonly ILogger<WorkflowCompletedWithExceptionEventHandler> logger;
        private readonly IWorkflowEventPublisher workflowEventPublisher;

        public WorkflowCompletedWithExceptionEventHandler(ILogger<WorkflowCompletedWithExceptionEventHandler> logger, IWorkflowEventPublisher workflowEventPublisher)
        {
            this.logger = logger;
            this.workflowEventPublisher = workflowEventPublisher;
        }

        public async Task HandleAsync(WorkflowCompletedWithExceptionEvent message)
        {
            logger.LogDebug("Received '{EventType}' : {@EventData}", nameof(WorkflowCompletedWithExceptionEvent),
                message);
            await workflowEventPublisher
                .PublishWorkflowProgressEventAsync(message.ContextIdentifier, message.WorkflowUuid, WorkflowStatus.Error);
        }
    }
}
