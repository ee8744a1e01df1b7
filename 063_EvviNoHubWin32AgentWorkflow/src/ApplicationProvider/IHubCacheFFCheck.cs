/*
 * Contract for asking whether feature flags allow ExAppStatus event tracking.
 */
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Workflow.ApplicationProvider
{
    public interface IHubCacheFFCheck
    {
        Task<bool> IsExAppStatusEventsEnabledAsync();
    }
}
