/*
 * Sends a device beacon and checks device-service URLs over HTTP. SendBeaconAsync builds a
 * BeaconPayload from system, package and device settings and wraps it in a BeaconRequest. It posts
 * that as JSON to the beacon URL and, on success, decodes the returned agent-settings bytes as
 * UTF-8 XML into a BeaconAgentSettingPayload. ValidateDeviceServiceUrl sends a GET with version
 * and user-agent headers to a beacon URL derived from a given device-service address, and hands
 * back the raw response. Both methods log exceptions as critical and return null instead of
 * throwing.
 */
namespace EvviNo.Hub.Sdk.Console.Apis
{
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json;
    using EvviNo.Hub.Sdk.Console.DataContracts;
    using EvviNo.Hub.Sdk.Console.Settings;
    using EvviNo.Hub.Sdk.Diagnostics;
    using EvviNo.Hub.Sdk.Serialization;
    using EvviNo.Hub.Sdk.Settings;
    using EvviNo.Hub.Sdk.Validation;

    public class BeaconApi : IBeaconApi
    {
        /// <summary>
        /// These header names and values are sent only by ValidateDeviceServiceUrl, through
        /// TryAddWithoutValidation, so their format is not checked.
        /// </summary>
        private const string AW_VERSION = "x-aw-sdk-version";
        private const string AwVersionValue = "5.9";
        private const string JsonContentType = "application/json";
        private const string USER_AGENT = "User-Agent";
        private const string UserAgentValue = "Lanvaren";

        /// <summary>
        /// All six dependencies are checked before they are stored, so any missing one fails here
        /// rather than during a beacon.
        /// </summary>
        public BeaconApi(ILogger<BeaconApi> logger, IAwEndpoints endpoints, IDeviceSettings settings, IPackageInfo packageInfo, ISystemInfo systemInfo, IHttpClientFactory httpClientFactory)
        {
            Validator.ValidateObject(logger, nameof(logger));
            this.Logger = logger;
            Validator.ValidateObject(endpoints, nameof(endpoints));
            this.Endpoints = endpoints;
            Validator.ValidateObject(settings, nameof(settings));
            this.Settings = settings;
            Validator.ValidateObject(packageInfo, nameof(packageInfo));
            this.PackageInfo = packageInfo;
            Validator.ValidateObject(systemInfo, nameof(systemInfo));
            this.SystemInfo = systemInfo;
            Validator.ValidateObject(httpClientFactory, nameof(httpClientFactory));
            this.HttpClientFactory = httpClientFactory;
        }

        public IAwEndpoints Endpoints { get; }

        public IHttpClientFactory HttpClientFactory { get; }

        public ILogger<BeaconApi> Logger { get; }

        public IPackageInfo PackageInfo { get; }

        public IDeviceSettings Settings { get; }

        public ISystemInfo SystemInfo { get; }

        public async Task<BeaconAgentSettingPayload> SendBeaconAsync(string wnsChannel, BeaconGps gps)
        {
            BeaconAgentSettingPayload output = null;

            // A null host URL is treated as empty. A missing or blank MdmHostUrl therefore skips
            // the whole request, and the method returns null without contacting the server.
            var mdmHostUrl = this.Endpoints.MdmHostUrl ?? string.Empty;
            this.Logger.LogInformation("mdmHostUrl:{mdmHostUrl}", mdmHostUrl);
            if (!string.IsNullOrWhiteSpace(mdmHostUrl))
            {
                // A null WNS channel becomes an empty string, so the serialized payload always
                // carries the field. DeviceType is sent as the enum's integer value, and each call
                // gets a new GUID as its transaction identifier.
                var payload = new BeaconPayload
                {
                    OsVersion = this.SystemInfo.OsVersion,
                    FriendlyName = this.SystemInfo.MachineName,
                    DeviceType = (int)this.SystemInfo.DeviceType,
                    AgentVersion = this.PackageInfo.ApplicationVersion,
                    DeviceIdentifier = this.Settings.Udid,
                    GPSData = gps,
                    TransactionIdentifier = Guid.NewGuid().ToString(),
                    WNS = wnsChannel ?? string.Empty,
                    BundleId = this.Settings.BundleId
                };

                this.Logger.LogInformation("WNS:{wns}", payload.WNS);

                try
                {
                    var request = new BeaconRequest
                    {
                        BeaconPayload = payload
                    };

                    var httpClient = this.HttpClientFactory.CreateClient("HttpClient");
                    var requestString = JsonConvert.SerializeObject(request);
                    this.Logger.LogInformation("Sending beacon. Request: {requestString}", requestString);

                    var content = new StringContent(requestString, new UTF8Encoding(), JsonContentType);
                    // The Accept header goes onto the client's DefaultRequestHeaders, which apply
                    // to every request sent through this client instance.
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(JsonContentType));
                    using var cancellationTokenSource = new CancellationTokenSource();
                    CancellationToken cancellationToken = cancellationTokenSource.Token;
                    using var responseMessage = await httpClient.PostAsync(this.Endpoints.BeaconUrl, content, cancellationToken);
                    if (responseMessage.IsSuccessStatusCode)
                    {
                        var beaconResponseString = await responseMessage?.Content?.ReadAsStringAsync();
                        var beaconResponseAsJson = beaconResponseString ?? string.Empty;
                        this.Logger.LogInformation("Received beacon response. Response: {responseString}", beaconResponseAsJson);

                        var response = JsonConvert.DeserializeObject<BeaconResponse>(beaconResponseAsJson);
                        // The settings payload is optional. A successful response without
                        // BeaconInfo or AgentSenttingPayload leaves output null, the same result
                        // as a failure.
                        if (response?.BeaconInfo?.AgentSenttingPayload != null)
                        {
                            var payloadBytes = response.BeaconInfo.AgentSenttingPayload;
                            // The payload is a byte array. Its UTF-8 text is XML, which
                            // XmlObjectSerializer turns into the settings object.
                            var settingsPayload = Encoding.UTF8.GetString(payloadBytes, 0, payloadBytes.Length);
                            output = XmlObjectSerializer.OnDeserialize<BeaconAgentSettingPayload>(settingsPayload);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors from serialization, the post or the XML parsing all land here. Output
                    // is assigned only as the last step, so any failure leaves it null.
                    this.Logger.LogCritical(ex, "Exception");
                }
            }

            return output;
        }

        public async Task<HttpResponseMessage> ValidateDeviceServiceUrl(string deviceServiceUrl)
        {
            try
            {
                // The URL comes from the caller's device-service address via the endpoint
                // settings, not from the configured BeaconUrl.
                var requestUri = this.Endpoints.GetLanvarenBeaconUrl(deviceServiceUrl);
                var client = this.HttpClientFactory.CreateClient("HttpClient");
                client.DefaultRequestHeaders.TryAddWithoutValidation(AW_VERSION, AwVersionValue);
                client.DefaultRequestHeaders.TryAddWithoutValidation(USER_AGENT, UserAgentValue);
                // The response is returned undisposed and whatever its status code, so the caller
                // owns it and must check and dispose it.
                var response = await client.GetAsync(requestUri).ConfigureAwait(false);
                return response;
            }
            catch (Exception ex)
            {
                this.Logger.LogCritical(ex, "Exception");
            }

            return null;
        }
    }
}
