/*
 * Declares an asynchronous handler that receives a whole batch of agent settings change arguments
 * in one call.
 */
namespace VELVEREN.Win32.Utilities.AgentSettingsTracker
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface IAgentSettingsChangedHandler
    {
        Task HandleAsync(IEnumerable<AgentSettingsChangedArgs> agentSettingsChangedArgs);
    }
}
