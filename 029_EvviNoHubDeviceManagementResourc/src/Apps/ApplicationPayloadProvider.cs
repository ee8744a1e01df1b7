/*
 * Fetches install metadata for a set of apps from the management server's device gateway in one
 * bulk POST. It reads the host and device id from device settings, then adds an access token and a
 * flag telling the server whether to skip rule evaluation. The request goes through a retry policy
 * wrap that logs each retry. A successful response is returned with the encryption flag read from
 * the metadata fetcher. Any non-success status or exception yields a failed result with an empty
 * list and false.
 */
using VELVEREN.Win32.Agent.Entity.AppMetadata;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using Core.Provider;
using Core.Provider.Onboarding;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Wrap;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppDetails;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Common.Polly;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Workflow.ApplicationProvider;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Onboarding;

namespace EvviNo.Hub.DeviceManagementResources.Apps
{
    /// <summary>
    /// Payload provider for applications
    /// </summary>
    public class ApplicationPayloadProvider : IApplicationPayloadProvider
    {
        private readonly IUemSecureRestClient restClient;
        private readonly IDeviceSettingsProvider deviceSettingsProvider;
        private readonly ILogger<ApplicationPayloadProvider> logger;
        private readonly IAccessTokenProvider accessTokenProvider;
        private readonly IOnboardingDetailProvider onboardingDetailProvider;
        private readonly IAppMetadataFetcher appMetaDataFetcher;

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationPayloadProvider"/> class.
        /// </summary>
        /// <param name="restClient">Instance of <see cref="IUemSecureRestClient"/></param>
        /// <param name="deviceSettingsProvider">Instance of <see cref="IDeviceSettingsProvider"/></param>
        /// <param name="logger">Instance of <see cref="ILogger{ApplicationPayloadProvider}"/></param>
        /// <param name="accessTokenProvider">Instance of <see cref="IAccessTokenProvider"/></param>
        /// <param name="onboardingDetailProvider">Instance of <see cref="IOnboardingDetailProvider"/></param>
        /// <param name="appMetaDataFetcher">Instance of <see cref="IAppMetadataFetcher"/></param>
        public ApplicationPayloadProvider(
            IUemSecureRestClient restClient,
            IDeviceSettingsProvider deviceSettingsProvider,
            ILogger<ApplicationPayloadProvider> logger,
            IAccessTokenProvider accessTokenProvider,
            IOnboardingDetailProvider onboardingDetailProvider,
            IAppMetadataFetcher appMetaDataFetcher)
        {
            this.restClient = restClient;
            this.deviceSettingsProvider = deviceSettingsProvider;
            this.logger = logger;
            this.accessTokenProvider = accessTokenProvider;
            this.onboardingDetailProvider = onboardingDetailProvider;
            this.appMetaDataFetcher = appMetaDataFetcher;
        }

        /// <summary>
        /// Gets Assignment payload for Applications
        /// </summary>
        /// <param name="applicationIdentifiers">List of managed resource identifiers i.e. application identifiers</param>
        /// <param name="assignmentType">Type of assignment i.e. AssignmentType </param>
        /// <returns>Application Payload</returns>
        public async Task<Result<(IEnumerable<AppMetadataResponse>, bool)>> GetApplicationPayloadAsync(
            IList<Guid> applicationIdentifiers,
            AssignmentType assignmentType)
        {
            try
            {
                var deviceSettings = await deviceSettingsProvider.ProvideDeviceSettingsWithOnlyDeviceDetailsAsync().ConfigureAwait(false);
                // The assignment type is sent as its enum name, and the host and device id come
                // only from settings. Any exception thrown while reading them lands in the catch
                // below.
                var url = $"https://{deviceSettings.HostName}" +
                         $"/devicesgateway/devices/{deviceSettings.DeviceId}/apps/query?assignment_type={assignmentType.ToString()}";

                // A null token object leaves AccessToken null in the request rather than failing.
                var accessToken = await accessTokenProvider.GetTokenAsync();
                var onboardingDetail = onboardingDetailProvider.GetOnboardingDetail();

                // SkipRuleEvaluation is true only once onboarding has finished, either Completed
                // or Failed. A missing onboarding detail or any other status sends false.
                var request = new ApplicationBulkRequest()
                {
                    ApplicationUuids = applicationIdentifiers,
                    AccessToken = accessToken?.Token,
                    SkipRuleEvaluation = (onboardingDetail != null
                    && (onboardingDetail.Status == OnboardingStatus.COMPLETED || onboardingDetail.Status == OnboardingStatus.FAILED))
                };

                // The callback only logs and returns, because the waiting and retrying are done by
                // the policy wrap itself.
                AsyncPolicyWrap<HttpResponseMessage> retryPolicy = HubRetryPolicy.GetTransientAndTooManyRequestsRetryPolicyWrap(
                        (result, timespan, retryAttempt, context) =>
                        {
                            // result.Result is null when the attempt threw, so the status code can
                            // log as empty in that case.
                            logger.LogWarning(
                                "Get app metadata call failed with '{StatusCode}' for url '{url}'.Delaying for {TotalSeconds}s, then making retry {retryAttempt}.",
                                result?.Result?.StatusCode, url, timespan.TotalSeconds, retryAttempt);
                            return Task.CompletedTask;
                        });

                // Get CME encryption flag
                var isEncryptionEnabled = appMetaDataFetcher.IsCMEncryptionEnabled();

                // Each retry calls PostAsJsonAsync again with the same url and request object, so
                // the token read above is reused across all attempts.
                var httpResponse = await retryPolicy.ExecuteAsync(() =>
                    restClient.PostAsJsonAsync(url, request)).ConfigureAwait(false);

                // If the status is still non-success after the retries, the body is skipped and
                // control falls through to the failure return below.
                if (httpResponse.IsSuccessStatusCode)
                {
                    // A body that does not parse as the expected list throws, is caught below and
                    // gives the same failure result.
                    var response = await httpResponse.ReadAsJsonAsync<IEnumerable<AppMetadataResponse>>();
                    return Result.Ok((response, isEncryptionEnabled));
                }
            }
            catch (Exception ex)
            {
                // Exceptions from settings, token, request or parsing all end here and are logged
                // with the requested identifiers. The failure result is returned after that.
                logger.LogError(ex, "Application payload fetch failed for applications {@ApplicationIdentifiers}.", applicationIdentifiers);
            }

            // The failure carries an empty list and false, so callers see encryption as disabled
            // even when the flag was true.
            return Result.Fail<(IEnumerable<AppMetadataResponse>, bool)>((Enumerable.Empty<AppMetadataResponse>(), false));
        }
    }
}
