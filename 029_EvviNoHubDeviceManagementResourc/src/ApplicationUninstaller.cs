/*
 * Removes a batch of applications one request at a time and returns exactly one ApplicationResult
 * per request, in input order. Before the loop it checks user entitlement once and loads the app
 * cache for the current Windows user. Each request then passes three checks in order: a product
 * code is present, the cache is loaded, and, for apps the cache ties to a user, the session is
 * valid. A failed check logs the error, adds a failure result, raises a REMOVE_APPLICATION_FAILED
 * event, persists a REMOVE status and moves on. A request that passes is first persisted as
 * REMOVE/UNKNOWN, then queued for uninstall, and is persisted again with the status its outcome
 * maps to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.UserInfo;

using Microsoft.Extensions.Logging;
using EvviNo.Hub.DeviceManagementResources.Apps;
using EvviNo.Hub.DeviceManagementResources.Apps.Entities;
using EvviNo.Hub.DeviceManagementResources.Entities;
using EvviNo.Hub.DeviceManagementResources.Events;
using EvviNo.Hub.DeviceManagementResources.Events.Entities;
using EvviNo.Hub.DeviceManagementResources.Extensions;
using EvviNo.Hub.DeviceManagementResources.ResourceStatus;
using EvviNo.Hub.DeviceManagementResources.ResourceStatus.Entities;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Win32Agent.Business.ApplicationDetailsHelper;

namespace EvviNo.Hub.DeviceManagementResources
{
    public class ApplicationUninstaller : IApplicationUninstaller
    {
        private readonly IQueueApplication queueApplication;
        private readonly ILogger<ApplicationUninstaller> logger;
        private readonly IEventsHandler eventsHandler;
        private readonly IUserProvider userProvider;
        private readonly IApplicationHelper applicationHelper;
        /// <summary>
        /// Persists the REMOVE status of each resource, both before queueing and after every
        /// outcome.
        /// </summary>
        private readonly IDeploymentWriteAheadHelper writeAheadHelper;

        public ApplicationUninstaller(IQueueApplication queueApplication,
            ILogger<ApplicationUninstaller> logger,
            IEventsHandler eventsHandler,
            IUserProvider userProvider,
            IApplicationHelper applicationHelper,
            IDeploymentWriteAheadHelper writeAheadHelper)
        {
            this.queueApplication = queueApplication;
            this.logger = logger;
            this.eventsHandler = eventsHandler;
            this.userProvider = userProvider;
            this.applicationHelper = applicationHelper;
            this.writeAheadHelper = writeAheadHelper;
        }

        /// <summary>
        /// The input is copied once with ToList, so the caller's sequence is enumerated a single
        /// time. Every branch adds a result, so none of the requests is dropped.
        /// </summary>
        public async Task<IEnumerable<ApplicationResult>> UnInstallApplicationAsync(IEnumerable<ApplicationProcessingRequest> applicationUnInstallRequests, Guid userUuid)
        {
            var applicationProcessingRequests = applicationUnInstallRequests.ToList();
            var result = new List<ApplicationResult>();
            // Entitlement is checked once for the whole batch. Its Value is read even when
            // IsSuccess is false, because the cache lookup and the log messages need the current
            // and entitled user names.
            var userValidationResult = await userProvider.IsCurrentUserEntitledAsync(userUuid).ConfigureAwait(false);
            // A null cache does not stop the batch. It makes each request that has a product code
            // fail at the cache check below.
            var applicationDetails = await applicationHelper.GetAllAppsAsync(userValidationResult.Value.CurrentLoggedInUserSid).ConfigureAwait(false);

            foreach (var uninstallRequest in applicationProcessingRequests)
            {
                // Becomes true only when the queue call returns exit code zero.
                var isSuccessful = false;
                // Checked before the cache, so a missing or whitespace product code reports that
                // cause even when the cache is also unavailable.
                if (string.IsNullOrWhiteSpace(uninstallRequest.ProductCode))
                {
                    logger.LogError("Failed to uninstall application because the product code could not found. Resource Action : {@UninstallRequest}", uninstallRequest);
                    result.Add(new ApplicationResult
                    {
                        Uuid = uninstallRequest.Uuid,
                        Description = "Failed to uninstall application because the product code could not found.",
                        Status = ValidationStatusCode.ApplicationQueueForUnInstallFailed
                    });
                    var evt = EventType.REMOVE_APPLICATION_FAILED.GetEvent("Product code information is missing.");
                    evt.AddApplicationDataAttributes(uninstallRequest);
                    await eventsHandler.HandleAsync(evt).ConfigureAwait(false);
                    // Nothing was queued, so no UNKNOWN entry is written first. The failure code
                    // goes straight through ToResourceActionStatusForUninstall.
                    await PersistAppsRemoveStatusFromValidationAsync(uninstallRequest.Uuid, uninstallRequest.Name, ValidationStatusCode.ApplicationQueueForUnInstallFailed).ConfigureAwait(false);
                           
                    continue;
                }

                if (applicationDetails == null)
                {
                    logger.LogError("Failed to uninstall application {AppIdentifier} because application cache was unavailable. Resource Action : {@UninstallRequest}", uninstallRequest.Uuid, uninstallRequest);
                    result.Add(new ApplicationResult
                    {
                        Uuid = uninstallRequest.Uuid,
                        Description = "Failed to uninstall application because application cache was unavailable.",
                        Status = ValidationStatusCode.ApplicationQueueForUnInstallFailed
                    });

                    var evt = EventType.REMOVE_APPLICATION_FAILED.GetEvent("Application cache was unavailable.");
                    evt.AddApplicationDataAttributes(uninstallRequest);
                    await eventsHandler.HandleAsync(evt).ConfigureAwait(false);
                    await PersistAppsRemoveStatusFromValidationAsync(uninstallRequest.Uuid, uninstallRequest.Name, ValidationStatusCode.ApplicationQueueForUnInstallFailed).ConfigureAwait(false);

                    continue;
                }

                // A request is a user app when any non-null cache entry has the same product code,
                // compared ignoring case, and a non-empty UserId. For example, a request code
                // "ABC" matches a cached "abc" with a UserId set, so isUserApp is true. With no
                // match, or a match without UserId, it counts as a device app.
                var isUserApp = applicationDetails.Any(app => app != null && String.Equals(app.ProductCode, uninstallRequest.ProductCode, StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(app.UserId));
                // Only user apps need a valid session, so device apps still proceed when
                // entitlement failed. This case reports ApplicationBlocked rather than the
                // queue-failed code.
                if (isUserApp && !userValidationResult.IsSuccess) {
                    logger.LogError("Failed to uninstall application {appIdentifier} since user session is invalid. {entitledUser}, {currentUser}.", uninstallRequest.Uuid, userValidationResult.Value.EnrollmentUserSid, userValidationResult.Value.CurrentLoggedInUserSid);
                    result.Add(new ApplicationResult {
                        Uuid = uninstallRequest.Uuid,
                        Description = "Failed to uninstall application because user session is invalid.",
                        Status = ValidationStatusCode.ApplicationBlocked
                    });
                    var evt = EventType.REMOVE_APPLICATION_FAILED.GetEvent("Invalid User Session.");
                    evt.AddApplicationDataAttributes(uninstallRequest);
                    await eventsHandler.HandleAsync(evt).ConfigureAwait(false);
                    await PersistAppsRemoveStatusFromValidationAsync(uninstallRequest.Uuid, uninstallRequest.Name, ValidationStatusCode.ApplicationBlocked).ConfigureAwait(false);                            

                    continue;
                }
                
                // Recorded as UNKNOWN before queueing, so a removal in flight has an entry even
                // before its outcome is known. The outcome is persisted after the queue call.
                await writeAheadHelper.PersistAppsStatusAsync(uninstallRequest.Uuid, uninstallRequest.Name, ResourceActionType.REMOVE, ResourceActionStatus.UNKNOWN).ConfigureAwait(false);
                // User apps are queued under the entitled user, and device apps pass an empty
                // string. The one-time override flag is passed through unchanged.
                var processResult = await queueApplication.QueueApplicationUninstallationAsync(uninstallRequest.ProductCode, isUserApp ? userValidationResult.Value.EnrollmentUserSid : string.Empty, uninstallRequest.IsGeneratedByOnetimeOverride).ConfigureAwait(false);
                string description;
                // Any non-zero exit code counts as failure. The process result is attached to the
                // event so the failure details travel with it.
                if (processResult.ExitCode != 0)
                {
                    description ="Failed to uninstall application because Deploy command failed.";
                    logger.LogError("Failed to uninstall application because Deploy command failed. Resource Action : {@UninstallRequest}", uninstallRequest);
                    var evt = EventType.REMOVE_APPLICATION_FAILED.GetEvent("Failed to queue application removal.");
                    evt.AddApplicationDataAttributes(uninstallRequest);
                    evt.AddDataAttributes(processResult);
                    await eventsHandler.HandleAsync(evt).ConfigureAwait(false);
                }
                else
                {
                    description ="Removal queued for application.";
                    logger.LogInformation("Removal queued for application action {@UninstallRequest} with ProductCode {ProductCode} successfully.", uninstallRequest, uninstallRequest.ProductCode);
                    isSuccessful = true;
                }

                // Maps the outcome to the successful or failed queue code. The same code is
                // returned in the result and persisted below.
                var resultCode = isSuccessful ? ValidationStatusCode.ApplicationQueueForUnInstallSuccessful : ValidationStatusCode.ApplicationQueueForUnInstallFailed;
                // Only this path sets ProductCode on the result, and the early failure results
                // leave it unset.
                result.Add(new ApplicationResult {
                    Uuid = uninstallRequest.Uuid,
                    ProductCode = uninstallRequest.ProductCode,
                    Description = description,
                    Status = resultCode
                });
                await PersistAppsRemoveStatusFromValidationAsync(uninstallRequest.Uuid, uninstallRequest.Name, resultCode).ConfigureAwait(false);
            }

            return result.AsEnumerable();
        }

        /// <summary>
        /// Converts a validation code to a resource action status for uninstall and persists it as
        /// a REMOVE action. Every outcome uses it, the early failures included.
        /// </summary>
        private Task PersistAppsRemoveStatusFromValidationAsync(Guid resourceUuid, string appName, ValidationStatusCode statusCode)
            => writeAheadHelper.PersistAppsStatusAsync(resourceUuid, appName, ResourceActionType.REMOVE, statusCode.ToResourceActionStatusForUninstall());
    }
}
