/*
 * Builds the effective settings for one module by combining client-level settings with module
 * settings fetched from the server. The module must first be listed in the local client settings,
 * which also decide which features are enabled. Only after that is the server called with the
 * device id and module id. The result bundles the client settings, per-feature settings, module
 * settings and the server's last update value.
 */
using Intel.Ccs.Client.Abstractions;
using Intel.Ccs.Client.Clients;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Intel.Ccs.Client.Settings
{
    internal class SettingsProvider : ISettingsProvider
    {
        private readonly IModuleControlClient _moduleControlClient;
        private readonly ClientSettingsDto _clientSettings;
        private readonly ProvisioningParameters _provisioningParameters;
        private readonly string _moduleId;

        public SettingsProvider(
            IModuleControlClient moduleControlClient, 
            ClientSettingsDto clientSettings,
            ProvisioningParameters provisioningParameters,
            string moduleId)
        {
            _moduleControlClient = moduleControlClient ?? throw new ArgumentNullException(nameof(moduleControlClient));
            _clientSettings = clientSettings ?? throw new ArgumentNullException(nameof(clientSettings));
            _provisioningParameters = provisioningParameters ?? throw new ArgumentNullException(nameof(provisioningParameters));
            
            if(string.IsNullOrWhiteSpace(moduleId))
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(moduleId));
            
            _moduleId = moduleId;
        }

        public async Task<Abstractions.Settings> GetSettingsAsync(CancellationToken cancellationToken)
        {
            // Ids are compared with ordinal string equality, so the configured id must match
            // exactly, including case. A null Modules list is treated the same as not found.
            var moduleSettingsInClient = _clientSettings.Modules?.FirstOrDefault(m => m.Id == _moduleId);
            if(moduleSettingsInClient == null)
                throw new InvalidOperationException($"Module settings not found in client library settings.");
            
            // The local check runs first, so a module that is not configured never causes a
            // network call.
            var (success, moduleSettings) = await _moduleControlClient.GetModuleSettingsAsync(_provisioningParameters.DeviceId, _moduleId, cancellationToken);
            if(!success)
                throw new HttpRequestException($"The http call did not return a success response when attempting to obtain the module settings.");

            // A zero or negative stamp is rejected rather than passed on to the caller.
            if(moduleSettings.LastUpdate <= 0)
                throw new InvalidOperationException($"Invalid last update value for the retrieved module settings.");

            var enabledFeatures = new System.Collections.Generic.HashSet<string>();
            foreach(var feature in moduleSettingsInClient.Features)
            {
                enabledFeatures.Add(feature);
            }
            // A server feature is enabled only if its name appears in the local feature list. With
            // local [a] and server features a and b, a is enabled and b is disabled. Local names
            // missing on the server add nothing, and null server features give an empty list.
            var features = moduleSettings.Features?.Select(f => new FeatureSettings(f.Name, f.Settings, enabledFeatures.Contains(f.Name))).ToList()
                           ?? new System.Collections.Generic.List<FeatureSettings>();

            return new Abstractions.Settings(
                _clientSettings.Settings, 
                features,
                moduleSettings.Settings, 
                moduleSettings.LastUpdate);
        }
    }
}
