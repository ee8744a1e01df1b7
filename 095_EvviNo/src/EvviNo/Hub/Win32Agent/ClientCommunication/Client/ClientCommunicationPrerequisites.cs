/*
 * Looks up a hub certificate for a location in the agent settings store and decodes it: the stored
 * value is Base64 text holding a Protobuf-serialized HubCertificate. A missing setting or a
 * missing value yields null, logged at debug level.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using VELVEREN.Win32.Utilities.Hub;
using Core.Provider;

namespace EvviNo.Hub.Win32Agent.ClientCommunication.Client
{
    public class ClientCommunicationPrerequisites : ICommunicationPrerequisites
    {
        private readonly IAgentSettingsProvider agentSettingsProvider;
        private readonly ILogger<ClientCommunicationPrerequisites> logger;

        public ClientCommunicationPrerequisites(IAgentSettingsProvider agentSettingsProvider, ILogger<ClientCommunicationPrerequisites> logger)
        {
            this.agentSettingsProvider = agentSettingsProvider;
            this.logger = logger;
        }

        public Task<HubCertificate> GetHubCertificateAsync(string location)
        {
            return this.GetHubCertificateFromDbAsync(location);
        }

        /// <summary>
        /// For example, location "A" gives the key "HubClientCert.A".
        /// </summary>
        private static string CreateSettingsKey(string location)
            => "HubClientCert." + location;

        private async Task<HubCertificate> GetHubCertificateFromDbAsync(string location)
        {
            var setting = await this
                .agentSettingsProvider
                .GetSettingsAsync(ClientCommunicationPrerequisites.CreateSettingsKey(location))
                .ConfigureAwait(false);
            var str = setting?.Value;
            if (str == null)
            {
                this.logger.LogDebug("ClientSettings not found in db for : {location}", location);
                return null;
            }
            // FromBase64String throws FormatException on malformed text, and nothing here catches
            // it, so that error reaches the caller along with any parse error.
            var bytes = Convert.FromBase64String(str);

            return HubCertificate.Parser.ParseFrom(bytes);
        }
    }
}
