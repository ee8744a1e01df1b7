/*
 * Fans a workflow event out to every IWorkflowEventSubscriber registered in the service provider,
 * and reports whether that fan-out finished without an exception. The three typed methods build a
 * WorkflowEvent of type Progress, Sync or Error and pass it to PublishWorkflowEventAsync. That
 * method rejects type None and then calls PublishEventAsync. Subscribers are resolved from the
 * provider on every publish and run concurrently. Their own bool results are never inspected, so
 * true here means only that no subscriber threw.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;
using LanvaRen.UEM.WorkflowEngine;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Subscribers;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Publishers
{
    public class WorkflowEventPublisher : IWorkflowEventPublisher
    {
        private readonly IServiceProvider provider;
        private readonly ILogger<WorkflowEventPublisher> logger;

        public WorkflowEventPublisher(IServiceProvider provider, ILogger<WorkflowEventPublisher> logger)
        {
            this.provider = provider;
            this.logger = logger;
        }

        public async Task<bool> PublishWorkflowEventAsync(WorkflowEvent workflowEvent)
        {
            try
            {
                if (workflowEvent.EventType == WorkflowEventType.None)
                {
                    logger.LogWarning("Invalid workflow event");
                    return false;
                }

                await PublishEventAsync(workflowEvent).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // An exception from any subscriber surfaces here through Task.WhenAll. The whole
                // event is serialized to JSON for the log, and the caller sees only false.
                logger.LogError(ex, "Publish workflow event failed for {workflowEvent}.", JsonConvert.SerializeObject(workflowEvent));
                return false;
            }

            return true;
        }

        public Task<bool> PublishWorkflowProgressEventAsync(Guid contextIdentifier, Guid workflowUuid, LanvaRen.UEM.WorkflowEngine.WorkflowStatus workflowStatus)
        {
            var workflowEvent = new WorkflowEvent() { EventType = WorkflowEventType.Progress, ContextIdentifier = contextIdentifier, WorkflowUuid = workflowUuid, WorkflowStatus = workflowStatus };
            return PublishWorkflowEventAsync(workflowEvent);
        }

        public async Task<bool> PublishWorkflowSyncEventAsync(Guid contextIdentifier, Guid workflowUuid)
        {
            var workflowEvent = new WorkflowEvent() { EventType = WorkflowEventType.Sync, ContextIdentifier = contextIdentifier, WorkflowUuid = workflowUuid };
            return await PublishWorkflowEventAsync(workflowEvent).ConfigureAwait(false);
        }

        public Task<bool> PublishWorkflowErrorEventAsync()
        {
            // No workflow or context identifier is set, so subscribers get whatever defaults
            // WorkflowEvent gives those fields.
            var workflowEvent = new WorkflowEvent() { EventType = WorkflowEventType.Error };
            return PublishWorkflowEventAsync(workflowEvent);
        }

        private async Task<bool> PublishEventAsync(WorkflowEvent workflowEvent)
        {
            //publish event to subscribers
            var tasks = provider.GetServices<IWorkflowEventSubscriber>().AsEnumerable().Select(sub => sub.HandleWorkflowEventAsync(workflowEvent));
            // Select is lazy, so the subscriber calls start only when WhenAll enumerates them.
            // Each handler's synchronous part runs in turn, and then all of them are awaited
            // together. With no subscribers registered, WhenAll completes at once.
            await Task.WhenAll(tasks).ConfigureAwait(false);

            return true;
        }
    }
}
