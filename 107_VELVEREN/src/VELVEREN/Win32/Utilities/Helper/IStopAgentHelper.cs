/*
 * Declares starting, restarting and stopping the agent service, plus stopping non-service parts
 * and user IPC.
 */
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.Helper
{
    public interface IStopAgentHelper
    {
        bool StartAgentService();

        Task<bool> RestartAgentServiceAsync();

        /// <summary>
        /// Reports success as a Task&lt;bool&gt;, and timeout is 20 when omitted.
        /// </summary>
        Task<bool> StopAgentServiceAsync(int timeout = 20);

        Task StopAgentNonServicesAsync(bool force = false);

        Task<bool> StopUserIpcAsync();
    }
}
