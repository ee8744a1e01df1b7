/*
 * Implements the settings client without any network access: it always reports failure and ignores
 * its arguments, including null ids.
 */
using System.Threading;
using System.Threading.Tasks;
using Intel.Ccs.Client.Settings;

namespace Intel.Ccs.Client.Clients
{
    internal class NullModuleControlClient : IModuleControlClient
    {
        public Task<(bool success, ClientSettingsDto clientSettings)> GetClientSettingsAsync(string deviceId, CancellationToken cancellationToken = default)
        {
            // Unlike ModuleControlClient, the failure result here carries an empty, non-null DTO.
            return Task.FromResult((false, new ClientSettingsDto()));
        }

        public Task<(bool success, ModuleSettingsDto moduleSettings)> GetModuleSettingsAsync(string deviceId, string moduleId, CancellationToken cancellationToken = default)
        {
            return Task.FromResult((false, new ModuleSettingsDto()));
        }
    }
}
