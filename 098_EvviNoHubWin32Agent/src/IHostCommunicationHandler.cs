using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.Host;

namespace EvviNo.Hub.Win32Agent
{
    /// <summary>
    /// Hosts the pipe the Hub clients talk to the agent over (started again when the database password changes).
    /// </summary>
    public interface IHostCommunicationHandler
    {
        HubHost Host { get; }

        Task<bool> StartClientPlatformHostAsync(string dbFile, string dbPassword, bool expireCertsNow = false);

        Task StopAsync();
    }
}
