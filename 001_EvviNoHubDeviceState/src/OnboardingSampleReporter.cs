/*
 * Turns an onboarding detail into a device sample that carries only the onboarding status, and
 * posts it as snake_case JSON to the device-samples endpoint of the server named by the helper.
 * The status is mapped between two enums by name: its text is converted from snake case to camel
 * case and then parsed without regard to case. The POST uses device-level authentication. A
 * non-success response is logged with its status code and content, and any exception is logged and
 * swallowed, so callers only see true for a successful response and false otherwise.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceState.Utilities;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace EvviNo.Hub.DeviceState
{
    using System.Text;
    using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Onboarding;
    using LanvaRen.UEM.DeviceSampling.Models.Enumerations;
    using LanvaRen.UEM.DeviceSampling.Models.V2;
    using VELVEREN.Win32.Unified.Rest;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using Microsoft.Extensions.Logging;
    using Win32Agent.Common;
    using Win32Agent.Common.Rest;

    /// <summary>
    /// Reporter that sends the onboarding status sample to MDM.
    /// </summary>
    public class OnboardingSampleReporter : IOnboardingSampleReporter
    {
        private readonly IUemSecureRestClient restClient;
        private readonly IHelper helper;
        private readonly ILogger<OnboardingSampleReporter> logger;

        /// <summary>
        /// Properties without an explicit JSON name are written in snake case, so for example
        /// DeviceUuid becomes device_uuid. One static instance is shared by all reporters.
        /// </summary>
        private static JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver
            {
                NamingStrategy = new SnakeCaseNamingStrategy(),
            },
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="OnboardingSampleReporter"/> class.
        /// </summary>
        /// <param name="restClient">
        /// The restClient that is used to contact DeviceGateway and to send sample.
        /// </param>
        /// <param name="helper">
        /// The helper.
        /// </param>
        /// <param name="logger">
        /// The logger.
        /// </param>
        public OnboardingSampleReporter(IUemSecureRestClient restClient, IHelper helper, ILogger<OnboardingSampleReporter> logger)
        {
            // Dependencies are checked here so that a missing one fails at construction instead of
            // inside the catch-all of the report method, where it would only be logged.
            Enforce.NotNull(restClient, nameof(restClient));
            Enforce.NotNull(helper, nameof(helper));
            Enforce.NotNull(logger, nameof(logger));
            this.restClient = restClient;
            this.helper = helper;
            this.logger = logger;
        }

        /// <inheritdoc cref="IOnboardingSampleReporter.ReportOnboardingDetailSampleAsync"/>
        public async Task<bool> ReportOnboardingDetailSampleAsync(Guid deviceUuid, OnboardingDetail onboardingDetail)
        {
            try
            {
                LanvaRen.UEM.DeviceSampling.Models.Enumerations.OnboardingStatus onboardingStatus;
                // If the converted name matches no member, TryParse leaves onboardingStatus at the
                // enum's default value, and the sample is still sent with that value.
                Enum.TryParse(onboardingDetail.Status.ToString().SnakeCaseToCamelCase(), true, out onboardingStatus);
                var systemInformation = new SystemInformation()
                {
                    OnboardingStatus = onboardingStatus,
                };

                SampleCollection sampleObject = new SampleCollection
                {
                    DeviceType = "WIN_RT",
                    DeviceUuid = deviceUuid,
                    SystemInformation = systemInformation,
                };

                var sampleCollectionPayloadJson = JsonConvert.SerializeObject(sampleObject, settings);
                this.logger.LogDebug("Sample payload {@sampleCollectionPayloadJson}", sampleCollectionPayloadJson);
                // The server name is fetched from the helper on every call, and the device UUID
                // appears in the path as well as in the payload.
                string sampleUploadUrl = $"https://{this.helper.GetServerName()}" + string.Format("/devicesgateway/device-samples/v1/devices/{0}", deviceUuid);

                var httpResponseOnboardingDetail = await this.restClient.PostAsByteArrayAsync(
                    sampleUploadUrl,
                    Encoding.UTF8.GetBytes(sampleCollectionPayloadJson),
                    authenticationLevel: AuthenticationLevel.Device).ConfigureAwait(false);

                // A non-success status does not throw; it is logged with the payload and the
                // response content and reported to the caller as false.
                if (!httpResponseOnboardingDetail.IsSuccessStatusCode)
                {
                    this.logger.LogError(
                        "Failed to report system update list sample: {@sampleCollectionPayloadJson} from device {DeviceUuid}. StatusCode: {HttpStatusCode}, Content : {@Content}",
                        sampleCollectionPayloadJson,
                        deviceUuid,
                        httpResponseOnboardingDetail.StatusCode,
                        httpResponseOnboardingDetail.Content);
                }

                return httpResponseOnboardingDetail.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                // Every exception, including a failure to reach the server, ends here and the
                // method returns false.
                this.logger.LogError(ex, "Failed to report Onboarding detail from device {DeviceUuid}. onboardingDetail: {onboardingDetail}", deviceUuid, onboardingDetail.ToString());
            }

            return false;
        }
    }
}
