/*
 * Publishes three kinds of event asynchronously: workflow step messages, workflow messages, and
 * audit events that pair an AuditEventType with an IMessage.
 */
using LanvaRen.UEM.WorkflowEngine.Enums;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    public interface IEventPublisher
    {
        Task PublishWorkflowStepEventAsync<T>(T message) where T : IWorkflowStepEventMessage;

        Task PublishWorkflowEventAsync<T>(T message) where T : IWorkflowEventMessage;

        Task PublishAuditEventAsync(AuditEventType eventType, IMessage message);
    }
}
