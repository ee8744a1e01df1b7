/*
 * Asks the device-management server to install a batch of assigned applications for one user on
 * this device, and returns one result per requested app. It first checks that the current session
 * belongs to the entitled user. If that check fails, every app is reported and recorded as blocked
 * and the server is never called. Otherwise each app is recorded with an unknown install state,
 * and all apps are posted together in a single overrides request wrapped in two retry policies.
 * The HTTP outcome or the exception then decides whether every app is recorded and reported as
 * queued or as failed.
 */
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using VELVEREN.Win32.Utilities.UserInfo;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Polly;
using Polly.Retry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceManagementResources.ResourceStatus;
using EvviNo.Hub.DeviceManagementResources.ResourceStatus.Entities;
using EvviNo.Hub.Win32Agent.Common.Polly;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.DeviceManagementResources.Apps.Entities;
using EvviNo.Hub.DeviceManagementResources.Entities;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using EvviNo.Hub.DeviceManagementResources.Extensions;

namespace EvviNo.Hub.DeviceManagementResources.Apps.DmApplications
{
    /// <summary>
    /// All requests in one call share a single outcome, because they travel in one server request.
    /// </summary>
    public class DmApplicationInstaller : IDmApplicationInstaller
    {        
        /// <summary>
        /// Filled in with the user UUID and the device ID, then appended to the device's host name.
        /// </summary>
        private const string DSMURL = "/devicesgateway/users/{0}/devices/{1}/resources/overrides";
        /// <summary>
        /// Passed only to the transient retry policy.
        /// </summary>
        private const int RetryTimeSpan = 2;
        private readonly IUemSecureRestClient restClient;
        private readonly ILogger<DmApplicationInstaller> logger;
        private readonly IDeviceSettingsProvider deviceSettingsProvider;
        private readonly IUserProvider userProvider;
        /// <summary>
        /// Writes each app's install state locally, before and after the server call.
        /// </summary>
        private readonly IDeploymentWriteAheadHelper writeAheadHelper;

        public DmApplicationInstaller(IDeviceSettingsProvider deviceSettingsProvider, IUemSecureRestClient client, ILogger<DmApplicationInstaller> logger, IUserProvider userProvider, IDeploymentWriteAheadHelper writeAheadHelper)
        {
            this.deviceSettingsProvider = deviceSettingsProvider;
            this.restClient = client;
            this.logger = logger;
            this.userProvider = userProvider;
            this.writeAheadHelper = writeAheadHelper;
        }

        /// <summary>
        /// An empty input returns an empty sequence without checking the user, persisting anything
        /// or contacting the server.
        /// </summary>
        public async Task<IEnumerable<ApplicationResult>> InstallApplicationAsync(IEnumerable<ApplicationProcessingRequest> applicationInstallRequests, AssignmentType assignmentType, Guid userUuid)
        {
            if (!applicationInstallRequests.Any())
            {
                logger.LogWarning("No Application Install requests recieved.");
                return Enumerable.Empty<ApplicationResult>();
            }

            // The value carries the entitled and current domain user names even when the check
            // fails, and the blocked branch logs both.
            var userValidationResult = await userProvider.IsCurrentUserEntitledAsync(userUuid).ConfigureAwait(false);

            IEnumerable<ApplicationResult> blockedResults;
            if (!userValidationResult.IsSuccess)
            {
                // Select is deferred, so this per-app error log runs when the caller enumerates
                // the results, and again on each enumeration.
                blockedResults = applicationInstallRequests.Select(request => {
                    logger.LogError("Blocking installation override for {appIdentifier} since user session is invalid. {entitledUser}, {currentUser}"
                        , request.Uuid
                        , userValidationResult.Value.EnrollmentUserSid
                        , userValidationResult.Value.CurrentLoggedInUserSid);
                    return new ApplicationResult
                    {
                        Uuid = request.Uuid,
                        ProductCode = request.ProductCode,
                        Status = ValidationStatusCode.ApplicationBlocked,
                        Description = JsonConvert.SerializeObject(new AppResultDescription
                        {
                            AppErrorCode = AppErrorCode.InstallBlocked,
                            Errors = "Invalid User Session"
                        })
                    };
                });
                // Blocked apps skip the unknown-state record, so their only local entry is the
                // blocked status.
                await PersistAppsInstallStatusManyFromValidationAsync(applicationInstallRequests, ValidationStatusCode.ApplicationBlocked).ConfigureAwait(false);
                return blockedResults;
            }

            // Every app gets a local unknown-state entry before any network work, so a record
            // exists even if the call below never finishes.
            await PersistAppsInstallUnknownStatusAsync(applicationInstallRequests).ConfigureAwait(false);

            // This call sits outside the try block, so a failure here reaches the caller and
            // leaves the apps in the unknown state.
            var deviceSetting = await deviceSettingsProvider.ProvideDeviceSettingsWithOnlyDeviceDetailsAsync().ConfigureAwait(false);
            var url = $"https://{deviceSetting.HostName}" + string.Format(DSMURL, userUuid, deviceSetting.DeviceId);

            try
            {
                // The callback only logs the status code, delay and attempt number; whether to
                // retry is left to the policy.
                var asyncPolicy = HubRetryPolicy.GetTransientRetryPolicyWithExpWaitTime((result, timespan, retryAttempt, context) =>
                {
                    logger.LogWarning("Updating Overrides failed with status '{StatusCode}' for url '{Url}'. Delaying for {Delay}ms, then making retry {RetryAttempt}.",
                        result.Result?.StatusCode, url, timespan.TotalMilliseconds, retryAttempt);
                    return Task.CompletedTask;
                }, RetryTimeSpan);

                var tooManyRequestRetryPolicy = HubRetryPolicy.GetTooManyRequestsRetryPolicy((result, timespan, retryAttempt, context) =>
                {
                    logger.LogWarning("Updating Overrides failed with status '{StatusCode}' for url '{Url}'. Delaying for {Delay}ms, then making retry {RetryAttempt}.",
                        result.Result.StatusCode, url, timespan.TotalMilliseconds, retryAttempt);
                    return Task.CompletedTask;
                });

                // Each request becomes a device-level INSTALL override for an APPLICATION
                // resource, sourced from HUB, that carries the request's version, target and
                // metadata unchanged.
                var overrideList = applicationInstallRequests.Select(x => new DeviceManagementResources.Entities.Override
                {
                    Action = "INSTALL",
                    ResourceUuid = x.Uuid.ToString(),
                    OverrideType = "Device",
                    ResourceType = "APPLICATION",
                    Version = x.Version,
                    Target = x.Target,
                    Source = "HUB",
                    MetaData = x.MetaData
                }).ToList();

                var requestBody = new DsmOverrideRequest { Overrides = overrideList };
                // With Polly's WrapAsync the transient policy is the outer one, so every transient
                // attempt runs the too-many-requests policy and its own retries inside it. The
                // response checked below is the one left after both policies give up or succeed.
                var response = await asyncPolicy.WrapAsync(tooManyRequestRetryPolicy).ExecuteAsync(() => restClient.PostAsJsonAsync(url, requestBody)).ConfigureAwait(false);

                // Only 200, 202 and 204 count as success. Any other final status, including one
                // still failing after all retries, falls to the failure branch.
                if (response.StatusCode == HttpStatusCode.OK ||
                    response.StatusCode == HttpStatusCode.Accepted ||
                    response.StatusCode == HttpStatusCode.NoContent)
                {
                    logger.LogDebug("Successfully updated overrides for applications - {@applicationInstallRequests}", applicationInstallRequests);
                    blockedResults = applicationInstallRequests.Select(x => new ApplicationResult
                    {
                        Uuid = x.Uuid,
                        ProductCode = x.ProductCode,
                        Status = ValidationStatusCode.ApplicationQueueForInstall
                    });

                    // If this persistence throws, control moves to the catch block, which records
                    // and reports the apps as failed even though the server accepted them.
                    await PersistAppsInstallStatusManyFromValidationAsync(applicationInstallRequests, ValidationStatusCode.ApplicationQueueForInstall).ConfigureAwait(false);

                    return blockedResults;
                }
                else
                {
                    // The response body is read only for this log message. An exception while
                    // reading it is handled by the catch block.
                    logger.LogError(
                        "Updating Overrides failed with status '{StatusCode}' for apps -  '{@ApplicationInstallRequests}. URL - {Url}, body - {@RequestBody}. Response - {@ResponseBody}",
                        response.StatusCode,
                        applicationInstallRequests,
                        url,
                        requestBody,
                        await response.Content.ReadAsStringAsync().ConfigureAwait(false));

                    // ToList materialises these results once, so later enumeration by the caller
                    // does not rebuild them.
                    var failedResults = applicationInstallRequests.Select(x => new ApplicationResult
                    {
                        Uuid = x.Uuid,
                        ProductCode = x.ProductCode,
                        Status = ValidationStatusCode.ApplicationQueueForInstallFailed,
                        Description = JsonConvert.SerializeObject(new AppResultDescription
                        {
                            AppErrorCode = AppErrorCode.AppOverrideApiFailed,
                            Errors = $"Override API call failed with Status Code - {response.StatusCode}"
                        })
                    }).ToList();

                    await PersistAppsInstallStatusManyFromValidationAsync(applicationInstallRequests, ValidationStatusCode.ApplicationQueueForInstallFailed).ConfigureAwait(false);

                    return failedResults;
                }
            }
            catch (Exception e)
            {
                // This handles exceptions from policy execution, from reading the response and
                // from persistence inside the try block. The exception message becomes each app's
                // error text.
                logger.LogError(e, "Override failed failed for url: {DSMURL}. Application Install Requests : {@ApplicationInstallRequests}", url, applicationInstallRequests);

                blockedResults = applicationInstallRequests.Select(x => new ApplicationResult
                {
                    Uuid = x.Uuid,
                    ProductCode = x.ProductCode,
                    Status = ValidationStatusCode.ApplicationQueueForInstallFailed,
                    Description = JsonConvert.SerializeObject(new AppResultDescription
                    {
                        AppErrorCode = AppErrorCode.AppOverrideApiFailed,
                        Errors = e.Message
                    })
                });
                await PersistAppsInstallStatusManyFromValidationAsync(applicationInstallRequests, ValidationStatusCode.ApplicationQueueForInstallFailed).ConfigureAwait(false);

                return blockedResults;
            }
        }

        /// <summary>
        /// Maps the validation status to an install action status with
        /// ToResourceActionStatusForInstall and writes all apps in one helper call.
        /// </summary>
        private Task PersistAppsInstallStatusManyFromValidationAsync(IEnumerable<ApplicationProcessingRequest> requests, ValidationStatusCode statusCode)
        {
            // Each tuple holds the app UUID, name, the INSTALL action and the mapped status.
            var appsStatus = requests.Select(r => (r.Uuid, r.Name, ResourceActionType.INSTALL, statusCode.ToResourceActionStatusForInstall()));
            return writeAheadHelper.PersistAppsStatusManyAsync(appsStatus);
        }

        /// <summary>
        /// Writes the same tuple shape as above, but always with the UNKNOWN status.
        /// </summary>
        private Task PersistAppsInstallUnknownStatusAsync(IEnumerable<ApplicationProcessingRequest> requests)
        {
            var appsStatus = requests.Select(r => (r.Uuid, r.Name, ResourceActionType.INSTALL, ResourceStatus.Entities.ResourceActionStatus.UNKNOWN));
            return writeAheadHelper.PersistAppsStatusManyAsync(appsStatus);
        }
    }
}
