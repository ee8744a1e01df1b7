/*
 * Declares a handler for one workflow event message type; contravariant in T.
 */
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
	public interface IWorkflowEventHandler<in T> where T : IWorkflowEventMessage
	{
		Task HandleAsync(T message);
	}
}
