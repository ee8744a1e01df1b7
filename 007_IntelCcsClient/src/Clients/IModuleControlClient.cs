using System.Threading;
using System.Threading.Tasks;
using Intel.Ccs.Client.Settings;

namespace Intel.Ccs.Client.Clients
{
    /// <summary>
    /// Retrieves the client library and module settings from the service.
    /// </summary>
    internal interface IModuleControlClient
    {
        Task<(bool success, ClientSettingsDto clientSettings)> GetClientSettingsAsync(string deviceId, CancellationToken cancellationToken = default);

        Task<(bool success, ModuleSettingsDto moduleSettings)> GetModuleSettingsAsync(string deviceId, string moduleId, CancellationToken cancellationToken = default);
    }
}
