/*
 * Contract for handling one audit event, given its type and the message it concerns.
 */
using LanvaRen.UEM.WorkflowEngine.Enums;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    public interface IAuditEventHandler
    {
        Task HandleAsync(AuditEventType eventType, IMessage message);
    }
}
