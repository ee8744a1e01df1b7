/*
 * Serves HMAC token requests from client apps over the agent's client channel. OnStartup stores
 * the client and registers HandleHmacRequest for the "RequestHmac" message type, so it must run
 * before any request can arrive. Each request is checked locally first, then posted to the
 * server's AuthenticationEndpoint with device-level authentication. The server's AWHMACKey comes
 * back as the Token, and every other path returns an empty Token with a status code that names the
 * stage that stopped it.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using VELVEREN.Win32.Unified.Helper;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.DeviceCapability;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using EvviNo.Hub.HubApi.Hmac;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;

namespace EvviNo.Hub.Win32Agent.ClientApi.Handlers.Hmac
{
    public class HubHmacRequestHandler : IWin32Agent
    {
        private readonly ILogger<HubHmacRequestHandler> logger;
        private readonly IUemSecureRestClient restClient;
        private readonly IUnifiedHelper unifiedHelper;
        private readonly IHelper helper;
        private readonly IDeviceCapabilityHelper deviceCapabilityHelper;
        private readonly IFeatureHelper featureHelper;

        public HubHmacRequestHandler(
            ILogger<HubHmacRequestHandler> logger,
            IUemSecureRestClient restClient,
            IUnifiedHelper unifiedHelper,
            IHelper helper,
            IDeviceCapabilityHelper deviceCapabilityHelper,
            IFeatureHelper featureHelper)
        {
            // Every dependency goes through Enforce.NotNull before any field is assigned, so none
            // of the fields is checked again later.
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(restClient, nameof(restClient));
            Enforce.NotNull(unifiedHelper, nameof(unifiedHelper));
            Enforce.NotNull(helper, nameof(helper));
            Enforce.NotNull(deviceCapabilityHelper, nameof(deviceCapabilityHelper));
            Enforce.NotNull(featureHelper, nameof(featureHelper));
            this.logger = logger;
            this.restClient = restClient;
            this.unifiedHelper = unifiedHelper;
            this.helper = helper;
            this.deviceCapabilityHelper = deviceCapabilityHelper;
            this.featureHelper = featureHelper;
        }

        public async Task OnStartup(IClient client)
        {
            Client = client;

            // This registration routes each incoming "RequestHmac" message, typed as HmacRequest,
            // to HandleHmacRequest, and sends its HmacResponse back as the reply.
            await Client.RegisterRequestHandlerAsync<HmacRequest, HmacResponse>(
                  pluginInstance: this,
                  messageType: "RequestHmac",
                  messageHandler: HandleHmacRequest
              )
              .ConfigureAwait(false);
        }

        public string Name => nameof(HubHmacRequestHandler);

        /// <summary>
        /// Client is null until OnStartup assigns it, and the private setter means nothing outside
        /// this class replaces it.
        /// </summary>
        public IClient Client { get; private set; }

        /// <summary>
        /// No exception escapes this method. TaskCanceledException and TimeoutException map to
        /// DestinationUnreachable, and any other exception maps to UnknownError.
        /// </summary>
        public async Task<HmacResponse> HandleHmacRequest(string messageId, HmacRequest request)
        {
            try
            {
                // The local checks run in a fixed order: feature flag, null request, blank
                // requestor id, agent initialized. Each failed check returns before any UDID
                // lookup or network call.
                logger.LogInformation("Received Hmac Request {messageId}", messageId);

                // Fully RTW'ed feature
                if (!featureHelper.GetFeatureKeyValue("TunnelHmacFeatureflag", true))
                {
                    logger.LogWarning("Unable to process hmac request {messageId} because feature is not enabled", messageId);
                    return new HmacResponse
                    {
                        StatusCode = HmacResponseStatusCode.Unsupported,
                        Token = string.Empty
                    };
                }

                // Null is tested after the feature flag, so with the flag off a null request is
                // logged as the disabled-feature case. Both cases return Unsupported.
                if (request == null)
                {
                    logger.LogWarning("Null hmac request with Id:{messageId}", messageId);
                    return new HmacResponse
                    {
                        StatusCode = HmacResponseStatusCode.Unsupported,
                        Token = string.Empty
                    };
                }

                if (string.IsNullOrWhiteSpace(request.RequestorAppId))
                {
                    logger.LogWarning("Invalid hmac request with Id:{messageId}, requestingApp:{app}", messageId, request.RequestorAppId);
                    return new HmacResponse
                    {
                        StatusCode = HmacResponseStatusCode.Unsupported,
                        Token = string.Empty
                    };
                }

                // This is the last local check and the only one that returns AgentNotInitialized
                // instead of Unsupported.
                var isDeviceAgentInitialized = await unifiedHelper.GetAgentInitializedAsync().ConfigureAwait(false);
                if (!isDeviceAgentInitialized)
                {
                    logger.LogWarning("Unable to process hmac request {messageId} because device is not enrolled", messageId);
                    return new HmacResponse
                    {
                        StatusCode = HmacResponseStatusCode.AgentNotInitialized,
                        Token = string.Empty
                    };
                }

                // Generate hmac response for requesting app
                var requestingAppId = request.RequestorAppId;
                var serverName = helper.GetServerName();
                // The host is whatever GetServerName returns, always over HTTPS, on a fixed path.
                var url = $"https://{serverName}/deviceservices/AuthenticationEndpoint.aws";

                logger.LogDebug("Posting to Url {url} to generate a child hmac token for requesting app {app}", url, requestingAppId);

                var deviceUid = await unifiedHelper.GetDeviceUdidAsync().ConfigureAwait(false);
                var capabilities = await deviceCapabilityHelper.GetCapabilitiesAsync().ConfigureAwait(false);

                var headers = new Dictionary<string, string>
                {
                    { "Accept", "application/json" }
                };

                // PrepareRequest receives the device UDID, three empty strings, the capabilities
                // and the requestor app id in two positions. The body is sent as JSON with only an
                // Accept header and device-level authentication.
                HttpResponseMessage response = await restClient
                                                        .PostAsJsonAsync(url, VELVEREN.Win32.Unified.Hmac.HmacRequest.PrepareRequest(deviceUid, string.Empty, string.Empty, string.Empty, capabilities, requestingAppId, requestingAppId), null, headers, AuthenticationLevel.Device)
                                                        .ConfigureAwait(false);

                // A null response or any non-2xx status maps to ServerError. The log reads
                // response?.StatusCode, so the null case logs no status instead of throwing.
                if (response == null || !response.IsSuccessStatusCode)
                {
                    logger.LogWarning("Unable to process hmac request {messageId} because server response was not successful with status {statusCode}",
                            messageId, response?.StatusCode);

                    return new HmacResponse
                    {
                        StatusCode = HmacResponseStatusCode.ServerError,
                        Token = string.Empty
                    };
                }

                // If the body deserializes to null, reading AWHMACKey throws
                // NullReferenceException, which the general catch turns into UnknownError.
                var hmacResponse = await response.ReadAsJsonAsync<VELVEREN.Win32.Unified.Hmac.HmacResponse>().ConfigureAwait(false);
                if (!string.IsNullOrWhiteSpace(hmacResponse.AWHMACKey))
                {
                    logger.LogInformation("Completed Hmac request {messageId}", messageId);
                    return new HmacResponse
                    {
                        StatusCode = HmacResponseStatusCode.Success,
                        Token = hmacResponse.AWHMACKey
                    };
                }

                // A 2xx reply with a blank AWHMACKey is logged along with the whole response
                // object. It then falls through to the UnknownError result at the end.
                logger.LogError("Unable to find Hmac token in server response {@response}, for request message {messageId}", hmacResponse, messageId);
            }
            catch (Exception ex) when (ex is TaskCanceledException || ex is TimeoutException)
            {
                // HttpClient reports its own timeout as TaskCanceledException. The when filter
                // sends only these two exception types here and reports them as the server being
                // unreachable.
                logger.LogError(ex, "Unable to reach UEM server.");
                return new HmacResponse
                {
                    StatusCode = HmacResponseStatusCode.DestinationUnreachable,
                    Token = string.Empty
                };
            }
            catch (Exception ex)
            {
                // Anything else is logged and falls through to the shared UnknownError result.
                logger.LogError(ex, "Failed to process Hmac Request {messageId}", messageId);
            }

            // This is the shared exit for a success reply that carries no token and for the
            // general catch.
            return new HmacResponse
            {
                StatusCode = HmacResponseStatusCode.UnknownError,
                Token = string.Empty
            };
        }
    }
}
