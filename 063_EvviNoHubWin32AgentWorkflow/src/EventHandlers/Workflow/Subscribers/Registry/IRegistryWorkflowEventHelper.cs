/*
 * Contract for setting an error flag synchronously and an acknowledgment flag asynchronously.
 */
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Subscribers.Registry
{
    public interface IRegistryWorkflowEventHelper
    {
        void SetErrorFlag(bool value);

        Task<bool> SetAcknowledgmentFlag(bool value);
    }
}
