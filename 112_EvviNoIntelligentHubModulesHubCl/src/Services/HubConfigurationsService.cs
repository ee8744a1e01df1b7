/*
 * Reads and writes named entries in the "HubConfigurations" cache through the platform
 * communication operations. GetConfigurationData returns the stored value converted to T.
 * SetConfigurationData reports success as a boolean. Both methods catch every exception and log it
 * under the method's name. After a failure the read returns default(T), which is null for
 * reference types and zero or false for value types, and the write returns false.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.Services
{
    public class HubConfigurationsService : IHubConfigurationsService
    {
        private ILogger<HubConfigurationsService> Logger { get; }
        private IHubClientPlatformCommunicationOperations HubClientPlatformCommunication { get; }
        public HubConfigurationsService(
            ILogger<HubConfigurationsService> logger,
            IHubClientPlatformCommunicationOperations hubClientPlatformCommunication)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(hubClientPlatformCommunication, nameof(hubClientPlatformCommunication));

            Logger = logger;
            this.HubClientPlatformCommunication = hubClientPlatformCommunication;
        }

        public async Task<T> GetConfigurationData<T>(string configurationName)
        {
            try
            {
                return await this.HubClientPlatformCommunication.GetDataAsync<T>("HubConfigurations", configurationName);
            }
            catch (Exception exception)
            {
                Logger.LogError(exception, nameof(GetConfigurationData));
                return default;
            }
        }

        public async Task<bool> SetConfigurationData<T>(string configurationName, T data)
        {
            try
            {
                // A write counts as successful only when SetDataAsync returns a non-empty string;
                // a null or empty reply gives false.
                return !string.IsNullOrEmpty(await this.HubClientPlatformCommunication.SetDataAsync<T>("HubConfigurations", configurationName, data));
            }
            catch (Exception exception)
            {
                Logger.LogError(exception, nameof(SetConfigurationData));
                return false;
            }
        }
    }
}
