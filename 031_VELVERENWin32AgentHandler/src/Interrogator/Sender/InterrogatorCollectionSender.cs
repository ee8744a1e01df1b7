/*
 * Posts an interrogator collection to the device-samples gateway as snake_case JSON.
 * SendSampleAsync serializes the collection, looks up the device UUID, builds an HTTPS URL from
 * the configured server name and posts the UTF-8 bytes through the secure REST client. It reports
 * the outcome as a bool rather than throwing: a non-success status and any exception in these
 * steps both log and yield false.
 */
namespace VELVEREN.Win32.AgentHandler.Interrogator.Sender
{
    using LanvaRen.UEM.DeviceSampling.Models.V2;
    using VELVEREN.Win32.Unified.Handlers;
    using VELVEREN.Win32.Unified.Rest;
    using EvviNo.Hub.Win32Agent.Common.Rest;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;
    using System;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;
    using EvviNo.Hub.Win32Agent.Common;

    public class InterrogatorCollectionSender : IInterrogatorCollectionSender
    {
        /// <summary>
        /// Shared by every instance; the snake_case strategy means a property named SampleType is
        /// written as sample_type in the posted JSON.
        /// </summary>
        private static JsonSerializerSettings settings = new JsonSerializerSettings()
        {
            ContractResolver = new DefaultContractResolver
            {
                NamingStrategy = new SnakeCaseNamingStrategy()
            }
        };

        private readonly IUnifiedHandler handler;
        private readonly IHelper helper;
        private readonly ILogger<InterrogatorCollectionSender> logger;
        private readonly IUemSecureRestClient restClient;

        public InterrogatorCollectionSender(IUnifiedHandler handler,
            IHelper helper,
            IUemSecureRestClient restClient,
            ILogger<InterrogatorCollectionSender> logger)
        {
            this.handler = handler;
            this.helper = helper;
            this.restClient = restClient;
            this.logger = logger;
        }

        public async Task<bool> SendSampleAsync(InterrogatorCollection interrogatorCollection, bool performDoubleWrite)
        {
            try
            {
                var interrogatorCollSamplePayloadJson = JsonConvert.SerializeObject(interrogatorCollection, settings);
                // Logs the full payload at Debug level before any network call, so it is recorded
                // even when the post later fails.
                logger.LogDebug("Interrogator Sample payload {@interrogatorCollSamplePayloadJson}", interrogatorCollSamplePayloadJson);

                var deviceUuid = await handler.FetchDeviceUuidAsync().ConfigureAwait(false);

                // The flag picks the endpoint: true posts to the device's /interrogators sub-path,
                // and false posts to the device path itself; both embed the UUID fetched above.
                var url = "https://" + helper.GetServerName() + (performDoubleWrite
                    ? string.Format("/devicesgateway/device-samples/v1/devices/{0}/interrogators", deviceUuid)
                    : string.Format("/devicesgateway/device-samples/v1/devices/{0}", deviceUuid));

                var response = await restClient.PostAsByteArrayAsync(
                    url,
                    Encoding.UTF8.GetBytes(interrogatorCollSamplePayloadJson),
                    null,
                    null,
                    AuthenticationLevel.Any)
                    .ConfigureAwait(false);

                // Only the status code is checked. On failure the payload, device UUID, status and
                // response content are logged, and the same status decides the return value.
                if (!response.IsSuccessStatusCode)
                {
                    logger.LogError("Failed to report system update list sample: {interrogatorCollSamplePayloadJson} from device {DeviceUuid}. StatusCode: {HttpStatusCode}, Content : {@Content}",
                            interrogatorCollSamplePayloadJson, deviceUuid, response.StatusCode, response.Content);
                }

                return response.IsSuccessStatusCode;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Exception while sending interrogator sample");
            }

            return false;
        }
    }
}
