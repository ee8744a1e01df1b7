/*
 * Builds managed-application sample entries from alert data and reports each batch to the server
 * in one PUT request. Both public ProcessAlertDataAsync overloads feed a shared generic method
 * with a per-item builder. Deployment operations first look up the installed application for the
 * active user, while application data is converted directly. The generic method looks up the
 * active user once and builds every sample. SendManagedSamplesIfAnyAsync then wraps the list in a
 * partial request, which SendSampleAsync sends to a device-specific URL under two retry policies.
 */
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using EvviNo.Hub.Common;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Win32Agent.Business.ApplicationDetailsHelper;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.Entity;
using EvviNo.Hub.Win32Agent.Common.Polly;
using EvviNo.Hub.Win32Agent.Common.Rest;

namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppListSample
{
    public class ManagedApplicationSampleReporter : ISendManagedApplicationSample
    {
        private const string MALURL = "/devicesgateway/devices/{0}/managed-apps/status";

        private readonly IUemSecureRestClient restClient;

        private readonly IHelper helper;

        private readonly IUnifiedHandler unifiedHandler;

        private readonly IHandleManagedApplicationData managedApplicationData;

        private readonly ILogger<ManagedApplicationSampleReporter> logger;

        private readonly Core.Business.IUserMapBusiness userMapBusiness;

        private readonly IApplicationHelper applicationHelper;

        public ManagedApplicationSampleReporter(IUemSecureRestClient restClient,
            IHelper helper,
            IUnifiedHandler unifiedHandler,
            IHandleManagedApplicationData managedApplicationData,
            Core.Business.IUserMapBusiness userMapBusiness,
            ILogger<ManagedApplicationSampleReporter> logger,
            IApplicationHelper applicationHelper)
        {
            this.restClient = restClient;
            this.helper = helper;
            this.unifiedHandler = unifiedHandler;
            this.managedApplicationData = managedApplicationData;
            this.userMapBusiness = userMapBusiness;
            this.logger = logger;
            this.applicationHelper = applicationHelper;
        }

        public Task ProcessAlertDataAsync(IReadOnlyDictionary<string, DeploymentOperation> alertdatadictionary)
        {
            // The active user's SID is null when no active user is found, and it is passed on as
            // is to the application lookup.
            return ProcessAlertDataAsync(alertdatadictionary, async (DeploymentOperation deploymentOperation, string activeUserSid) =>
            {
                var applicationData = await this.applicationHelper
                .GetUserOrSystemApplicationAsync(deploymentOperation.ProductCode, activeUserSid).ConfigureAwait(false);

                return await managedApplicationData.GetManagedAppSampleEntityAsync(deploymentOperation, applicationData)
                .ConfigureAwait(false);
            });
        }

        public Task ProcessAlertDataAsync(IReadOnlyDictionary<string, ApplicationData> alertdatadictionary)
        {
            // The application data is already known, so the SID argument is unused on this path.
            return ProcessAlertDataAsync(alertdatadictionary, async (ApplicationData applicationData, string activeUserSid) =>
            {
                return await managedApplicationData.GetManagedAppSampleEntityAsync(applicationData).ConfigureAwait(false);
            });
        }

        /// <summary>
        /// Only dictionary values are used and keys are ignored. An exception from the user lookup
        /// or from any single item abandons the whole batch: nothing is sent, and the error is
        /// logged and not rethrown.
        /// </summary>
        private async Task ProcessAlertDataAsync<TAlertData>(IReadOnlyDictionary<string, TAlertData> alertdatadictionary, Func<TAlertData, string, Task<ManagedApplicationInformationSampleModel>> buildSampleEntityAsync)
        {
            try
            {
                var sampleList = new List<ManagedApplicationInformationSampleModel>();

                // Fetched once before the loop so every sample in a batch uses the same user.
                var activeUserModel = await userMapBusiness.GetActiveUserModelAsync().ConfigureAwait(false);

                foreach (var item in alertdatadictionary.Select(alert => alert.Value))
                {
                    // Items are built one at a time, and each builder call finishes before the
                    // next starts.
                    var sample = await buildSampleEntityAsync(item, activeUserModel?.UserSid).ConfigureAwait(false);

                    sampleList.Add(sample);
                }

                await SendManagedSamplesIfAnyAsync(sampleList, activeUserModel).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Alert processing for app failed");
            }
        }

        private async Task SendManagedSamplesIfAnyAsync(List<ManagedApplicationInformationSampleModel> sampleList, Core.Model.UserMapModel activeUserModel)
        {
            // An empty alert dictionary ends here without any request.
            if (!sampleList.Any())
            {
                logger.LogError("Managed sample sending skipped... no data to send.");
                return;
            }

            // The request is still sent when the user is missing or its UUID does not parse, with
            // CheckInUserUuid left null.
            Guid? checkInUserUuid = null;
            if (activeUserModel is not null && Guid.TryParse(activeUserModel.UserUuid, out var userUuid))
            {
                checkInUserUuid = userUuid;
            }
            else if (activeUserModel is null)
            {
                logger.LogError("Active User Model is null, unable to get Enrollment User Uuid");
            }
            else
            {
                logger.LogError("Got Invalid Enrollment User Uuid");
            }

            var managedApplicationListSampleRequest = new ManagedApplicationListSampleRequest()
            {
                IsPartial = true,
                ManagedApplication = sampleList,
                CheckInUserUuid = checkInUserUuid
            };

            await SendSampleAsync(managedApplicationListSampleRequest).ConfigureAwait(false);
        }

        /// <summary>
        /// Public so a prepared request can be sent directly. Nothing is sent when the device UUID
        /// equals the empty Guid string, compared case-insensitively. A non-success status or an
        /// exception is logged, never thrown.
        /// </summary>
        public async Task SendSampleAsync(ManagedApplicationListSampleRequest managedApplicationListSampleRequest)
        {
            try
            {
                var deviceUUID = await unifiedHandler.FetchDeviceUuidAsync().ConfigureAwait(false);
                if (string.Equals(deviceUUID, Constants.EmptyGuidString, StringComparison.OrdinalIgnoreCase))
                {
                    logger.LogError("DeviceUUID is empty, skipping MAL sample.");
                    return;
                }

                var url = "https://" + helper.GetServerName() + string.Format(MALURL, deviceUUID);
                logger.LogDebug("Managed application sample request payload : {payload}", JsonConvert.SerializeObject(managedApplicationListSampleRequest));

                // Both retry callbacks only log the status, delay and attempt number and return a
                // completed task.
                var hubRetryPolicy_TransientErrors = HubRetryPolicy.GetTransientRetryPolicy((result, timespan, retryAttempt, context) =>
                {
                    this.logger.LogDebug("Sending MAL sample failed with '{status}' for url '{url}'.Delaying for {time} ms, then making retry {attempt}.", result?.Result?.StatusCode, url, timespan.TotalMilliseconds, retryAttempt);
                    return Task.CompletedTask;
                }, 15 * 1000);

                var hubRetryPolicy_TooManyRequestsError = HubRetryPolicy.GetTooManyRequestsRetryPolicy((result, timespan, retryAttempt, context) =>
                {
                    this.logger.LogDebug("Sending MAL sample failed with '{status}' for url '{url}'.Delaying for {time} ms, then making retry {attempt}.", result?.Result?.StatusCode, url, timespan.TotalMilliseconds, retryAttempt);
                    return Task.CompletedTask;
                });

                // The transient policy is the outer one in the wrap, so each of its attempts runs
                // the too-many-requests policy, with that policy's own retries, around the PUT.
                HttpResponseMessage httpResponseMessage = await hubRetryPolicy_TransientErrors
                    .WrapAsync(hubRetryPolicy_TooManyRequestsError)
                    .ExecuteAsync(() => restClient.PutAsJsonAsync(url, managedApplicationListSampleRequest)).ConfigureAwait(false);

                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    return;
                }

                // A non-success response left after all retries is logged with its body, and the
                // method returns normally.
                logger.LogError(
                    "Reporting Managed application list sample failed with status '{statusCode}' , Response - {content}",
                    httpResponseMessage.StatusCode,
                    await httpResponseMessage.Content.ReadAsStringAsync().ConfigureAwait(false));
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Reporting Managed application list sample failed");
            }
        }
    }
}
