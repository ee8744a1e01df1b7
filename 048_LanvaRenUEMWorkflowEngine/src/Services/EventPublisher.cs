/*
 * Publishes workflow and workflow-step events. Each typed publish logs the message, records it as
 * an audit event, then resolves the handler registered for the message's type from the service
 * factory and awaits it. Auditing resolves an IAuditEventHandler and is optional: when none is
 * registered it logs a warning and returns.
 */
using LanvaRen.UEM.WorkflowEngine.Enums;
using LanvaRen.UEM.WorkflowEngine.Factories;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Services
{
    public class EventPublisher : IEventPublisher
    {
        private readonly IServiceFactory workflowFactory;
        private readonly ILogger<EventPublisher> logger;

        public EventPublisher(IServiceFactory workflowFactory, ILogger<EventPublisher> logger)
        {
            this.workflowFactory = workflowFactory;
            this.logger = logger;
        }

        public async Task PublishWorkflowStepEventAsync<T>(T message) where T : IWorkflowStepEventMessage
        {
            logger.LogDebug("Publishing {EventType} : {@EventData}", typeof(T).Name, message);
            // The audit is awaited before the typed handler runs, so the audit entry is written
            // even if the handler later throws.
            await this.PublishAuditEventAsync(AuditEventType.WorkflowStep, message);
            await workflowFactory.GetInstance<IWorkflowStepEventHandler<T>>().HandleAsync(message);
        }

        public async Task PublishWorkflowEventAsync<T>(T message) where T : IWorkflowEventMessage
        {
            logger.LogDebug("Publishing {EventType} : {@EventData}", typeof(T).Name, message);
            await this.PublishAuditEventAsync(AuditEventType.Workflow, message);
            await workflowFactory.GetInstance<IWorkflowEventHandler<T>>().HandleAsync(message);
        }

        public async Task PublishAuditEventAsync(AuditEventType eventType, IMessage message)
        {
            logger.LogInformation("Auditing {EventType} : {@EventData}", eventType, message);

            var auditEventHandler = this.workflowFactory.GetInstance<IAuditEventHandler>();
            // A missing audit handler only produces a warning, so the caller's publish still goes
            // on to the typed handler.
            if (auditEventHandler == null)
            {
                this.logger.LogWarning("Cannot publish audit log. The service collection is not configured for {EventHandler}.", nameof(IAuditEventHandler));
                return;
            }

            await auditEventHandler.HandleAsync(eventType, message);
        }
    }
}
