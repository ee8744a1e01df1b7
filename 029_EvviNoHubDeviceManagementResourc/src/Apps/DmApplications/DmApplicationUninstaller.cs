/*
 * Removes a batch of apps from the device by posting one REMOVE override for all of them to the
 * device gateway on behalf of a user. A request passes an entitlement check, gets a write-ahead
 * status record (UNKNOWN first, then queued, blocked or failed), and then a single POST wrapped in
 * two retry policies. Every app in a batch gets the same outcome. For any non-empty batch, status
 * is persisted through the write-ahead helper before results are returned, so the stored records
 * match what callers see.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using VELVEREN.Win32.Utilities.UserInfo;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Retry;
using EvviNo.Hub.DeviceManagementResources.Apps.Entities;
using EvviNo.Hub.DeviceManagementResources.Entities;
using EvviNo.Hub.DeviceManagementResources.Extensions;
using EvviNo.Hub.DeviceManagementResources.ResourceStatus;
using EvviNo.Hub.DeviceManagementResources.ResourceStatus.Entities;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Polly;
using EvviNo.Hub.Win32Agent.Common.Rest;

namespace EvviNo.Hub.DeviceManagementResources.Apps.DmApplications
{
    /// <inheritdoc cref="IDmApplicationUninstaller"/>
    public class DmApplicationUninstaller : IDmApplicationUninstaller
    {
        private const string DsmOverridePath =
            @"/devicesgateway/users/{0}/devices/{1}/resources/overrides";

        /// <summary>
        /// Used with RetryTimeSpan as exponential backoff: delays are 2^1, 2^2 and 2^3 seconds, so
        /// 2 s, 4 s and 8 s. That is up to 14 s of waiting and four attempts in total.
        /// </summary>
        private const int RetryAttempts = 3;
        private const int RetryTimeSpan = 2;

        /// <summary>
        /// Injected collaborators. Only writeAheadHelper holds state that outlives a call: the
        /// per-app removal status.
        /// </summary>
        private readonly IDeviceSettingsProvider deviceSettingsProvider;
        private readonly IUemSecureRestClient restClient;
        private readonly ILogger logger;
        private readonly IUserProvider userProvider;
        private readonly IDeploymentWriteAheadHelper writeAheadHelper;

        /// <summary>
        /// Initializes a new instance of the <see cref="DmApplicationUninstaller"/> class.
        /// </summary>
        public DmApplicationUninstaller(IDeviceSettingsProvider deviceSettingsProvider, IUemSecureRestClient client,
            ILogger<DmApplicationUninstaller> logger, IUserProvider userProvider,
            IDeploymentWriteAheadHelper writeAheadHelper)
        {
            this.deviceSettingsProvider = deviceSettingsProvider;
            this.restClient = client;
            this.logger = logger;
            this.userProvider = userProvider;
            this.writeAheadHelper = writeAheadHelper;
        }

        /// <inheritdoc cref="IApplicationUninstaller"/>
        public async Task<IEnumerable<ApplicationResult>> UnInstallApplicationAsync(
            IEnumerable<ApplicationProcessingRequest> applicationUnInstallRequests, Guid userUuid)
        {
            // Copies the input into an array once, or reuses it if it already is one, so the later
            // Select calls and persistence passes do not enumerate the caller's sequence again.
            var applicationProcessingRequests = applicationUnInstallRequests as ApplicationProcessingRequest[] ??
                applicationUnInstallRequests.ToArray();

            // An empty batch returns at once. There is no entitlement check, no status record and
            // no network call.
            if (applicationProcessingRequests.Length == 0)
            {
                logger.LogWarning("No Application UnInstall requests recieved.");
                return Enumerable.Empty<ApplicationResult>();
            }

            // Entitlement is checked once for the whole batch, so one failure blocks every app in
            // it.
            var userValidationResult = await userProvider.IsCurrentUserEntitledAsync(userUuid).ConfigureAwait(false);
            if (!userValidationResult.IsSuccess)
            {
                // Select is deferred, so each error log entry is written only as the caller
                // enumerates the returned results. Item1 and Item2 are logged as the entitled and
                // current user.
                var blockedResults = applicationProcessingRequests.Select(request => {
                    logger.LogError(
                        "Failed to update override for {appIdentifier} since user session is invalid. {entitledUser}, {currentUser}",
                        request.Uuid,
                        userValidationResult.Value.Item1,
                        userValidationResult.Value.Item2);

                    return new ApplicationResult
                    {
                        Uuid = request.Uuid,
                        ProductCode = request.ProductCode,
                        Status = ValidationStatusCode.ApplicationBlocked,
                        Description = "Invalid User Session"
                    };
                });
                
                // On this path the blocked status is written straight away, with no UNKNOWN record
                // before it.
                await PersistAppsRemoveStatusManyFromValidationAsync(
                        applicationProcessingRequests, ValidationStatusCode.ApplicationBlocked)
                    .ConfigureAwait(false);

                return blockedResults;
            }

            // At this point at least one app is eligible for processing, move to unknown status
            await PersistAppsRemoveUnknownStatusAsync(applicationProcessingRequests)
                .ConfigureAwait(false);

            // The device's host name and device id both come from these settings and go into the
            // URL.
            var deviceSettings =
                await deviceSettingsProvider.ProvideDeviceSettingsWithOnlyDeviceDetailsAsync().ConfigureAwait(false);
            var url = "https://" + deviceSettings.HostName + string.Format(DsmOverridePath, userUuid, deviceSettings.DeviceId);

            try
            {
                // Retries 500, 503 and 504 responses. It also retries a TaskCanceledException,
                // top-level or inner, whose token was not cancelled; this separates timeouts from
                // deliberate cancellation. Other status codes end the retries and go to the status
                // check below.
                var waitAndRetryPolicy = Policy.HandleResult<HttpResponseMessage>(message =>
                {
                    return message.StatusCode == HttpStatusCode.InternalServerError ||
                           message.StatusCode == HttpStatusCode.GatewayTimeout ||
                           message.StatusCode == HttpStatusCode.ServiceUnavailable;
                }).OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested)
                    .WaitAndRetryAsync(RetryAttempts, retryAttempt => TimeSpan.FromSeconds(Math.Pow(RetryTimeSpan, retryAttempt)),
                        (result, timespan, retryAttempt, context) =>
                        {
                            logger.LogWarning(
                                "Updating Overrides failed with status '{StatusCode}' for url '{Url}'. Delaying for {Delay}ms, then making retry {RetryAttempt}.",
                                result.Result?.StatusCode, url, timespan.TotalMilliseconds,
                                retryAttempt);
                            return Task.CompletedTask;
                        });

                // The policy's own conditions are defined in HubRetryPolicy. Only the logging
                // callback is supplied here, and it matches the one above.
                var tooManyRequestsRetryPolicy = HubRetryPolicy.GetTooManyRequestsRetryPolicy((result, timespan, retryAttempt, context) =>
                {
                    logger.LogWarning(
                        "Updating Overrides failed with status '{StatusCode}' for url '{Url}'. Delaying for {Delay}ms, then making retry {RetryAttempt}.",
                        result.Result.StatusCode, url, timespan.TotalMilliseconds,
                        retryAttempt);
                    return Task.CompletedTask;
                });
                
                // One override per app, each carrying the app's UUID and version. Every override
                // uses the REMOVE action and the same override type, resource type, target and
                // source values.
                var requestBody = new DsmOverrideRequest
                {
                    Overrides = applicationProcessingRequests.Select(x => new DeviceManagementResources.Entities.Override
                    {
                        Action = "REMOVE",
                        ResourceUuid = x.Uuid.ToString(),
                        OverrideType = "Allow",
                        ResourceType = "App",
                        Version = x.Version,
                        Target = "com.lanvaren.winrtdm",
                        Source = "HUB"
                    }).ToList()
                };

                // waitAndRetryPolicy is the outer policy. Every one of its attempts runs the inner
                // too-many-requests policy, which may retry on its own before handing back a
                // response. The request is authenticated at device level.
                var response = await waitAndRetryPolicy.WrapAsync(tooManyRequestsRetryPolicy).ExecuteAsync(
                    () => restClient.PostAsJsonAsync(url, requestBody, authenticationLevel: AuthenticationLevel.Device))
                    .ConfigureAwait(false);

                // Only 200, 202 and 204 count as success. Any other final response, including a
                // 5xx left after the retries run out, falls through to the failure path.
                if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Accepted ||
                    response.StatusCode == HttpStatusCode.NoContent)
                {
                    logger.LogDebug("Successfully updated overrides for applications - {@applicationUnInstallRequests}",
                        applicationProcessingRequests);

                    var successResults = applicationProcessingRequests.Select(x => new ApplicationResult
                    {
                        Uuid = x.Uuid,
                        ProductCode = x.ProductCode,
                        Status = ValidationStatusCode.ApplicationQueueForUninstall
                    });

                    // The queued status is recorded only after the server accepted the override.
                    await PersistAppsRemoveStatusManyFromValidationAsync(
                            applicationProcessingRequests, ValidationStatusCode.ApplicationQueueForUninstall)
                        .ConfigureAwait(false);

                    return successResults;
                }

                // The response body is read here only for logging, so the server's error text
                // appears next to the request that caused it.
                logger.LogError(
                    "Updating Overrides failed with status '{StatusCode}' for apps -  '{@ApplicationUnInstallRequests}. URL - {Url}, body - {@RequestBody}. Response - {@ResponseBody}",
                    response.StatusCode, applicationProcessingRequests, url, requestBody,
                    await response.Content.ReadAsStringAsync().ConfigureAwait(false));

                // The description carries the final HTTP status code, so callers can tell a
                // rejected override from an exception.
                var overrideFailedResults = applicationProcessingRequests.Select(x => new ApplicationResult
                {
                    Uuid = x.Uuid,
                    ProductCode = x.ProductCode,
                    Status = ValidationStatusCode.ApplicationQueueForUnInstallFailed,
                    Description = $"Override API call failed with Status Code - {response.StatusCode}"
                });

                await PersistAppsRemoveStatusManyFromValidationAsync(
                        applicationProcessingRequests, ValidationStatusCode.ApplicationQueueForUnInstallFailed)
                    .ConfigureAwait(false);

                return overrideFailedResults;
            }
            catch (Exception exception)
            {
                // Catches anything thrown inside the try: a Polly exception after the retries run
                // out, a network error, or an exception from a persistence call.
                logger.LogError(exception,
                    "Override failed failed for url: {DSMURL}. Application UnInstall Requests : {@ApplicationUnInstallRequests}",
                    url, applicationProcessingRequests);

                var overrideFailedResults = applicationProcessingRequests.Select(x => new ApplicationResult
                {
                    Uuid = x.Uuid,
                    ProductCode = x.ProductCode,
                    Status = ValidationStatusCode.ApplicationQueueForUnInstallFailed,
                    Description = exception.Message
                });
                
                // An exception thrown here escapes to the caller, since it is outside any try.
                await PersistAppsRemoveStatusManyFromValidationAsync(
                        applicationProcessingRequests, ValidationStatusCode.ApplicationQueueForUnInstallFailed)
                    .ConfigureAwait(false);

                return overrideFailedResults;
            }
            
        }

        /// <inheritdoc cref="IApplicationUninstaller"/>
        public bool CheckIfApplicationInstalling(ApplicationStatusReason statusReason)
        {
            // Delegates to the shared ApplicationStatusValidator; it holds no state of its own.
            return ApplicationStatusValidator.CheckIfApplicationInstalling(statusReason);
        }

        /// <inheritdoc cref="IApplicationUninstaller"/>
        public bool CheckIfApplicationUnInstalling(ApplicationStatusReason statusReason)
        {
            return ApplicationStatusValidator.CheckIfApplicationUnInstalling(statusReason);
        }

        /// <summary>
        /// Converts to POCO tuple
        /// </summary>
        private Task PersistAppsRemoveStatusManyFromValidationAsync(
            IEnumerable<ApplicationProcessingRequest> requests, ValidationStatusCode statusCode)
        {
            // Builds a lazy sequence of (Uuid, Name, REMOVE, status) tuples. The
            // ValidationStatusCode is mapped to a ResourceActionStatus by
            // ToResourceActionStatusForUninstall, and the helper enumerates the tuples when it
            // persists them.
            var enhancedListWithUuIdAndNames =
                requests.Select(r => (r.Uuid, r.Name, ResourceActionType.REMOVE,
                    statusCode.ToResourceActionStatusForUninstall()));

            return writeAheadHelper.PersistAppsStatusManyAsync(enhancedListWithUuIdAndNames);
        }

        private Task PersistAppsRemoveUnknownStatusAsync(IEnumerable<ApplicationProcessingRequest> requests)
        {
            // Records UNKNOWN for each app before the network call. If the process stops mid-call,
            // these records show the apps whose outcome was never decided.
            var enhancedListWithUuIdAndNames =
                requests.Select(r => (r.Uuid, r.Name, ResourceActionType.REMOVE, ResourceStatus.Entities.ResourceActionStatus.UNKNOWN));

            return writeAheadHelper.PersistAppsStatusManyAsync(enhancedListWithUuIdAndNames);
        }
    }
}
