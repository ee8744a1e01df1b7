/*
 * Turns a client's settings request into a ClientSettingsResponse and passes it to the handler
 * registered for the request's location. UpdateCommunicationSettingAsync unwraps the request from
 * an IPC entity and calls UpdateClientSettingsAsync. That method builds the response through
 * GetClientSettingsAsync unless the caller supplied one, asks the settings handler factory for a
 * handler by location, and returns that handler's result. The response carries the hub certificate
 * from the host prerequisites plus named-pipe settings, and other protocol types are rejected.
 * Failures are logged and become a false or null result, except for the unsupported-protocol throw
 * when GetClientSettingsAsync is called directly.
 */
using VELVEREN.Win32.Utilities.Hub;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace EvviNo.WUA.DorriVel.HubInitialization.CommunicationSetting
{
    using VELVEREN.Win32.Agent.Entity.Ipc;

    public partial class CommunicationSettingHandler : IHandleCommunicationSetting
    {
        private readonly ISettingsHandlerFactory settingsHandlerFactory;
        private readonly IHostCommunicationPrerequisites hostCommunicationPrerequisites;
        private readonly ILogger<CommunicationSettingHandler> logger;

        public CommunicationSettingHandler(
            ISettingsHandlerFactory settingsHandlerFactory,
            IHostCommunicationPrerequisites hostCommunicationPrerequisites,
            ILogger<CommunicationSettingHandler> logger)
        {
            this.settingsHandlerFactory = settingsHandlerFactory;
            this.hostCommunicationPrerequisites = hostCommunicationPrerequisites;
            this.logger = logger;
        }

        /// <summary>
        /// A request that cannot be extracted from the entity, or any exception on the way, yields
        /// false; a supplied settingsResponse is passed through unchanged.
        /// </summary>
        public async Task<bool> UpdateCommunicationSettingAsync(IpcEntity request, uint clientProcessId, ClientSettingsResponse settingsResponse = null)
        {
            try
            {
                var settingsRequest = this.ExtractRequestFromEntity(request);
                if (null == settingsRequest)
                {
                    this.logger.LogError("{settingRequestName} is null", nameof(settingsRequest));
                    return false;
                }

                return await this.UpdateClientSettingsAsync(clientProcessId, settingsRequest, settingsResponse).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to update communication settings to client");
                return false;
            }
        }

        public async Task<ClientSettingsResponse> GetClientSettingsAsync(ClientSettingsRequest settingsRequest)
        {
            if (null == settingsRequest)
            {
                this.logger.LogError("{settingRequestName} is null", nameof(settingsRequest));
                return null;
            }

            this.logger.LogInformation("Processing setting request. RequestId: {requestId} Location: {location}, protocol: {protocolType}", settingsRequest.RequestId, settingsRequest.Location, settingsRequest.ProtocolType);
            // The certificate is looked up by the request's location; without one no response is
            // built and null is returned.
            var hubCertificate = await this.hostCommunicationPrerequisites.GetHubCertificateAsync(settingsRequest.Location).ConfigureAwait(false);
            if (null == hubCertificate)
            {
                this.logger.LogInformation("Failed to retrieve client certification for: {location}", settingsRequest.Location);
                return null;
            }

            var settingsResponse = new ClientSettingsResponse
            {
                RequestId = settingsRequest.RequestId,
                Certs     = hubCertificate,
                Protocol  = new ProtocolSettings()
            };

            // Only named pipes are supported and the response gets a fixed pipe name; any other
            // protocol type throws ArgumentOutOfRangeException, which this method does not catch.
            if (IpcProtocol.NamedPipes == settingsRequest.ProtocolType)
            {
                settingsResponse.Protocol.NamedPipes = new NamedPipesProtocolSettings
                {
                    PipeName = "EvteTo.Hub.HubHostPipe"
                };
            }
            else
            {
                throw new ArgumentOutOfRangeException($"ProtocolType Not Supported For {settingsRequest.Location}: {settingsRequest.ProtocolType}");
            }

            return settingsResponse;
        }

        /// <summary>
        /// A caller-supplied response skips GetClientSettingsAsync entirely, so its certificate and
        /// protocol are used as given.
        /// </summary>
        public async Task<bool> UpdateClientSettingsAsync(uint clientProcessId, ClientSettingsRequest settingsRequest, ClientSettingsResponse settingsResponse)
        {
            if (null == settingsRequest)
            {
                this.logger.LogError("{settingRequestName} is null", nameof(settingsRequest));
                return false;
            }

            this.logger.LogInformation("UpdateSettings called for location: {location}, request id: {requestId} .", settingsRequest.Location, settingsRequest.RequestId);

            try
            {
                if (null == settingsResponse)
                {
                    settingsResponse = await this.GetClientSettingsAsync(settingsRequest).ConfigureAwait(false);
                }

                // The location string selects the handler; an unknown location logs the request as
                // JSON and returns false without contacting any client.
                var settingsHandler = this.settingsHandlerFactory.GetSettingsHandler(settingsRequest.Location);
                if (null == settingsHandler)
                {
                    this.logger.LogWarning("Unrecognized location provided for settings request. Request: {jsonString}", Helpers.ObjectToJson(settingsRequest));
                    return false;
                }

                return await settingsHandler.UpdateSettingsAsync(settingsResponse, clientProcessId).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Exceptions from building the response, including the unsupported-protocol throw,
                // or from the handler land here and give false.
                this.logger.LogError(ex, "Failed to update communication Setting.");
            }

            return false;
        }
    }
}
