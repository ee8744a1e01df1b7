/*
 * Declares a contravariant handler for step event messages of type T.
 */
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    public interface IWorkflowStepEventHandler<in T>
        where T : IWorkflowStepEventMessage
    {
        Task HandleAsync(T message);
    }
}
