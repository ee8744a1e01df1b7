using System.Threading;
using System.Threading.Tasks;

namespace EvviNo.Hub.HubApi.Common
{
    /// <summary>
    /// Asks the agent's IPC processor to deliver hub client settings for a request.
    /// </summary>
    public interface IClientSetup
    {
        bool VerifyWin32AgentRunning { get; set; }

        Task<bool> RequestSettingsAsync(ClientSettingsRequest settingsRequest, CancellationToken cancellation);
    }
}
