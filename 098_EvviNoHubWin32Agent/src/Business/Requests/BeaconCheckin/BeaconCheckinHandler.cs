/*
 * Answers the hub's beacon check-in message by posting the device's details to the server's
 * SecureBeacon endpoint and returning the agent settings decoded from the reply. OnStartup stores
 * the client and registers HandleHubMessageAsync for the check-in message type. That handler takes
 * a process-wide lock and calls SendBeaconAsync, passing the message content as the notification
 * channel. SendBeaconAsync builds the request from device information, the helper and the unified
 * handler, then turns a base64 field of the JSON reply into XML and deserializes it. Each failure
 * path inside SendBeaconAsync yields null, which the handler reports as BadRequest.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.DeviceDetails;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.DeviceInformationProvider;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Sdk.Console.DataContracts;
using EvviNo.Hub.Sdk.Serialization;
using EvviNo.Hub.Win32Agent.Business.Extensions;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Rest;

namespace EvviNo.Hub.Win32Agent.Business.Requests.BeaconCheckin
{
    public class BeaconCheckinHandler : IWin32Agent
    {
        private readonly ILogger<BeaconCheckinHandler> logger;
        private readonly IHelper helper;
        private readonly IDeviceInformationProvider deviceInformationProvider;
        private readonly IUemSecureRestClient restClient;

        // Semaphore to ensure only one Beacon checkin runs at a time
        private static readonly SemaphoreSlim BeaconCheckinLock = new SemaphoreSlim(1, 1);

        public IUnifiedHandler Handler { get; }

        public BeaconCheckinHandler(
            IHelper helper,
            IUnifiedHandler unifiedHandler,
            IUemSecureRestClient restClient,
            IDeviceInformationProvider deviceInformationProvider,
            ILogger<BeaconCheckinHandler> logger)
        {
            this.helper = helper;
            this.Handler = unifiedHandler;
            this.restClient = restClient;
            this.deviceInformationProvider = deviceInformationProvider;
            this.logger = logger;
        }

        public IClient Client { get; private set; }

        public string Name => nameof(BeaconCheckinHandler);

        public Task OnStartup(IClient client)
        {
            this.Client = client;
            return client.RegisterRequestHandlerAsync(this, "LORDADEX.Hub.BeaconCheckin", HandleHubMessageAsync, NotifyType.MESSAGE);
        }

        /// <summary>
        /// Handles BeaconCheckin
        /// </summary>
        /// <param name="hubMessage"></param>
        /// <returns></returns>
        public async Task<HubResponse> HandleHubMessageAsync(HubMessage hubMessage)
        {
            // Stays null unless SendBeaconAsync returns settings, so a skipped, failed or empty
            // check-in ends as BadRequest.
            BeaconAgentSettingPayload beaconPayloadResponse = null;
            try
            {
                this.logger.LogInformation("Received Beacon checkin Request, Id: {Id}", hubMessage?.Id);

                // Try to acquire the semaphore without waiting
                if (await BeaconCheckinLock.WaitAsync(TimeSpan.Zero).ConfigureAwait(false))
                {
                    try
                    {
                        // If hubMessage is null, the null-conditional skips the extraction and
                        // passes null, which SendBeaconAsync sends as an empty WNS value.
                        beaconPayloadResponse = await SendBeaconAsync(hubMessage?.Content.ExtractValue<string>()).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        this.logger.LogError(ex, "Failed to complete beacon checkin request, Id: {Id}", hubMessage?.Id);
                    }
                    finally
                    {
                        // Released in finally so that an exception during the check-in cannot
                        // leave the lock held and block every later request.
                        BeaconCheckinLock.Release();
                    }
                }
                else
                {
                    // Reached when the zero-timeout WaitAsync returns false at once because
                    // another check-in holds the lock. The semaphore is static, so this check
                    // spans every instance of the handler, and the overlapping request gets
                    // BadRequest instead of being queued.
                    this.logger.LogInformation("Beacon checkin already in progress.");
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to handle hub message");
            }

            return new HubResponse()
            {
                Status = beaconPayloadResponse != null ? MessageStatus.OK : MessageStatus.BadRequest,
                Content = beaconPayloadResponse.ToHubData()
            };
        }

        /// <summary>
        /// Returns null when the server name is blank, the post throws, the status is not a
        /// success, or decoding fails. Only a successful response with non-blank XML produces
        /// settings.
        /// </summary>
        public async Task<BeaconAgentSettingPayload> SendBeaconAsync(string wnsChannel)
        {
            try
            {
                DeviceDetail deviceDetail = this.deviceInformationProvider.GetDeviceDetail();
                string hostname = this.helper.GetServerName();
                string beaconUrl = "https://" + hostname + "/deviceservices/SecureBeacon";

                // Get UDID
                string udid = await Handler.FetchDeviceUdidAsync().ConfigureAwait(false);

                if (!string.IsNullOrWhiteSpace(hostname))
                {
                    // The payload reuses the reported device name for both Name and FriendlyName,
                    // and gets a fresh GUID as its transaction identifier on each call.
                    var requestPayload = new BeaconPayload()
                    {
                        DeviceIdentifier = udid,
                        Name = deviceDetail.DeviceReportedName,
                        DeviceType = Handler.GetDeviceType(),
                        FriendlyName = deviceDetail.DeviceReportedName,
                        BundleId = "com.evteto.workspace.one",
                        AgentVersion = helper.GetCurrentAgentVersion(),
                        OsVersion = deviceDetail.OsVersion,
                        WNS = wnsChannel ?? string.Empty,
                        TransactionIdentifier = System.Guid.NewGuid().ToString(),
                    };
                    string requestContent = JsonConvert.SerializeObject(requestPayload);

                    HttpResponseMessage beaconResponse = null;
                    try
                    {
                        beaconResponse = await this.restClient
                            .PostAsync(beaconUrl, requestContent, null)
                            .ConfigureAwait(false);
                    }
                    catch (RestException ex)
                    {
                        // Only RestException is handled here. Other exceptions from the post reach
                        // the outer catch, and both paths end in null.
                        logger.LogError(ex, "Exception");
                        return null;
                    }

                    this.logger.LogInformation("Beacon response for {WnsChannel} and {BeaconUrl} is {Statuscode}", wnsChannel, beaconUrl, beaconResponse?.StatusCode);
                    // A null response or a non-success status skips the parsing and falls through
                    // to the final null return.
                    if (beaconResponse?.IsSuccessStatusCode == true)
                    {
                        var jsonObject = JsonConvert.DeserializeObject<JObject>(await beaconResponse.Content.ReadAsStringAsync().ConfigureAwait(false));
                        // The key is read exactly as spelled here and must match the server's
                        // JSON. If it is absent, the value is null, Convert.FromBase64String then
                        // throws ArgumentNullException, and the outer catch turns that into null.
                        string base64encodedXml = jsonObject["AgentSenttingPayload"]?.ToString();
                        BeaconAgentSettingPayload agentSettingPayload = null;
                        string xmlData = Encoding.UTF8.GetString(Convert.FromBase64String(base64encodedXml));
                        // Whitespace-only XML leaves the payload null, which is logged and
                        // returned.
                        if (!String.IsNullOrWhiteSpace(xmlData))
                        {
                            agentSettingPayload = await XmlObjectSerializer.OnDeserializeAsync<BeaconAgentSettingPayload>(xmlData).ConfigureAwait(false);
                        }

                        this.logger.LogInformation("Is Beacon payload result null {Result}", agentSettingPayload == null);
                        return agentSettingPayload;
                    } 
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception occurred.");
            }

            return null;
        }
    }
}
