/*
 * Decides, for each requested application, whether it is already installed, already installing, or
 * needs installing, and queues only the last group through the deploy command.
 * InstallApplicationAsync drives the flow. It builds one result per request and uses
 * GetApplicationToProcessDetailsAsync and the version helpers to match requests against local
 * application state. It then splits those matches into a to-install set and an in-progress set,
 * fetches payloads for the to-install set through FetchApplicationManifestAsync, and queues each
 * complete payload. The shared result list is changed in place throughout, and each final status
 * is written through the write-ahead helper.
 */
using LanvaRen.UEM.SyncML.Generator.Interfaces;
using VELVEREN.Win32.Agent.Entity.AppMetadata;
using VELVEREN.Win32.Agent.Entity.Process;
using VELVEREN.Win32.Utilities.UserInfo;
using EvviNo.Hub.DeviceManagementResources.Entities;
using EvviNo.Hub.DeviceManagementResources.Events;
using EvviNo.Hub.DeviceManagementResources.Events.Entities;
using EvviNo.Hub.DeviceManagementResources.Apps.Entities;
using EvviNo.Hub.DeviceManagementResources.ResourceStatus;
using Core.Provider;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Workflow.ApplicationProvider;
using Core.Model;
using EvviNo.Hub.DeviceManagementResources.ResourceStatus.Entities;
using EvviNo.Hub.DeviceManagementResources.Extensions;

namespace EvviNo.Hub.DeviceManagementResources.Apps
{
    /// <summary>
    /// Turns install requests into per-application results; a request that is never sent for
    /// installation keeps the default ApplicationInstalled status it was given at the start.
    /// </summary>
    public class ApplicationInstaller : IApplicationInstaller
    {
        /// <summary>
        /// Used only in the skip log message, to say whether the existing copy is installed or
        /// still installing.
        /// </summary>
        private const string Installed = "Installed";
        private const string InProgress = "In Progress";
        /// <summary>
        /// Both checks that the deploy command exists and queues installs through it.
        /// </summary>
        private readonly IQueueApplication fileHandler;
        private readonly IApplicationPayloadProvider applicationPayloadProvider;
        /// <summary>
        /// Reports local application state, looked up by upgrade code using the request's
        /// PackageIdentifier.
        /// </summary>
        private readonly IManagedApplicationProvider getApplicationStatus;
        private readonly ILogger<ApplicationInstaller> logger;
        private readonly IAppMetadataProvider appMetadataProvider;
        private readonly IEventsHandler eventsHandler;
        private readonly IUserProvider userProvider;
        private readonly IHubPayloadGenerator hubPayloadGenerator;
        /// <summary>
        /// Records each application's install status; InstallApplicationAsync writes UNKNOWN before
        /// queuing and the mapped final status afterwards.
        /// </summary>
        private readonly IDeploymentWriteAheadHelper writeAheadHelper;

        public ApplicationInstaller(IApplicationPayloadProvider applicationPayloadProvider, IQueueApplication fileHandler, IManagedApplicationProvider getApplicationStatus, ILogger<ApplicationInstaller> logger, IAppMetadataProvider appMetadataProvider, IEventsHandler eventsHandler, IUserProvider userProvider, IHubPayloadGenerator hubPayloadGenerator, IDeploymentWriteAheadHelper writeAheadHelper)
        {
            this.applicationPayloadProvider = applicationPayloadProvider;
            this.fileHandler = fileHandler;
            this.getApplicationStatus = getApplicationStatus;
            this.logger = logger;
            this.appMetadataProvider = appMetadataProvider;
            this.eventsHandler = eventsHandler;
            this.userProvider = userProvider;
            this.hubPayloadGenerator = hubPayloadGenerator;
            this.writeAheadHelper = writeAheadHelper;
        }

        /// <summary>
        /// Returns one result per request, in a fixed order of steps: deploy command check, local
        /// state lookup, classification, payload fetch, then a per-app entitlement check and
        /// queuing. Example: request A is installed at an equal version, B is installing at an
        /// equal version and C is absent. After a successful fetch and a zero exit code for C, A
        /// ends as ApplicationInstalled, and B and C as ApplicationQueueForInstall.
        /// </summary>
        public async Task<IEnumerable<ApplicationResult>> InstallApplicationAsync(IEnumerable<ApplicationProcessingRequest> applicationInstallRequests, AssignmentType assignmentType, Guid userUuid)
        {
            // Without the deploy command nothing can be queued, so every request is reported
            // blocked with SfdNotInstalled and no local state is read.
            if (!fileHandler.CheckIfDeployCmdExists())
            {
                return applicationInstallRequests.Select(x =>
                {
                    return new ApplicationResult
                    {
                        Uuid = x.Uuid,
                        ProductCode = x.ProductCode,
                        Status = ValidationStatusCode.ApplicationBlocked,
                        Description = JsonConvert.SerializeObject(new AppResultDescription { AppErrorCode = AppErrorCode.SfdNotInstalled }),
                        Reason = AppErrorCode.SfdNotInstalled.ToString()
                    };
                });
            }

            // Every request starts as ApplicationInstalled, and later steps overwrite this only
            // for in-progress, to-install or blocked apps. ToList is needed because later steps
            // find these objects with FirstOrDefault and change them in place; a lazy sequence
            // would build new objects on each lookup, and the changes would be lost.
            var result = applicationInstallRequests.Select(x =>
            {
                return new ApplicationResult
                {
                    Uuid = x.Uuid,
                    ProductCode = x.ProductCode,
                    Status = ValidationStatusCode.ApplicationInstalled,
                    DeploymentVersionUuid = x.DeploymentVersionUuid
                };
            }).ToList();

            // Requests whose local copy is installed at an equal or higher version are left out of
            // this list entirely, which is how they keep the default status.
            var applicationList = await GetApplicationToProcessDetailsAsync(applicationInstallRequests, result).ConfigureAwait(false);

            // Keyed by request Uuid with the DeploymentVersionUuid as value; the value is later
            // attached to each fetched payload.
            var applicationsToBeInstalled = GetTheApplicationsToBeInstalled(applicationList);

            var applicationsInProgress = GetApplicationsInProgress(applicationList);

            // Apps already installing are not queued again; they are only reported as queued.
            foreach (var app in applicationsInProgress ?? new List<Guid>())
            {
                result.FirstOrDefault(x => x.Uuid == app).Status =
                    ValidationStatusCode.ApplicationQueueForInstall;
            }
            //Since both installed and in progress applications are removed from the dictionary due to the return of null in the
            //above method , it could result in empty dictionary. Then we return the result and do not proceed further.
            if (applicationsToBeInstalled.Count == 0)
            {
                logger.LogInformation($"There are no applications to be installed.");
                foreach (var applicationDetail in applicationList.Where(applicationDetail =>
                             applicationDetail.Item2?.StatusReason == ApplicationStatusReason.AppInstallDeferred))
                {
                   logger.LogDebug("Application {ApplicationIdentifier} has StatusReason:{applicationDetail.Item2?.StatusReason} updating the Status to deferred.",applicationDetail.Item1?.Uuid,applicationDetail.Item2?.StatusReason);
                    
                    result.FirstOrDefault(x => x.Uuid == applicationDetail.Item1?.Uuid).Status =
                        ValidationStatusCode.ApplicationsDeferredInstall;
                }
                // Returning here skips the payload fetch and all status persistence, so results
                // carry only the defaults and the in-progress updates.
                return result;
            }

            // Only the to-install set is sent to the server; installed and in-progress apps never
            // reach the payload fetch.
            var appManifest =
                await FetchApplicationManifestAsync(applicationsToBeInstalled, assignmentType);

            // A failed fetch raises one event for the whole set and marks every to-install app
            // MetadataFailed; other results pass through unchanged and nothing is persisted.
            if (appManifest.IsFailure)
            {
                var evt = EventExtensions.GetEvent(EventType.INSTALL_APPLICATION_FAILED, "Failed to fetch metadata for apps.");
                evt.AddAttribute(DataAttributeType.DESCRIPTION, "List of apps: " + string.Join(", ", applicationsToBeInstalled));
                await eventsHandler.HandleAsync(evt).ConfigureAwait(false);

                return result.Select(x =>
                {
                    if (applicationsToBeInstalled.ContainsKey(x.Uuid))
                    {
                        return new ApplicationResult
                        {
                            Uuid = x.Uuid,
                            ProductCode = x.ProductCode,
                            Status = ValidationStatusCode.ApplicationMetadataFailed,
                            Description = JsonConvert.SerializeObject(new AppResultDescription { AppErrorCode = AppErrorCode.MetadataFailed })
                        };
                    }
                    return x;
                });
            }

            var (apps, isCMEncryptionEnabled) = appManifest.Value;

            // The manifest holds only Complete and Pending entries. Any requested app with another
            // server status, or missing from the response, is marked MetadataFailed here and is
            // not handled by the loop below.
            foreach (var app in applicationsToBeInstalled.Keys.Except(apps.Keys))
            {
                var appResult = result.FirstOrDefault(x => x.Uuid == app);
                if (appResult != null)
                {
                    appResult.Status = ValidationStatusCode.ApplicationMetadataFailed;
                    appResult.Description = JsonConvert.SerializeObject(new AppResultDescription { AppErrorCode = AppErrorCode.MetadataFailed });
                }
            }

            // Request Uuids must be unique, since ToDictionary throws on a repeated key.
            var appRequestMap = applicationInstallRequests.ToDictionary(installReq => installReq.Uuid);

            // Complete entries carry a generated payload and are queued; Pending entries carry
            // only a server reason and are reported blocked.
            foreach (var app in apps)
            {
                var application = result.FirstOrDefault(x => x.Uuid == app.Key);
                if (app.Value.Status == AppStatus.Complete)
                {
                    var appInstallRequest = appRequestMap[app.Key];

                    // Check user entitlement when the app being installed it user context.
                    var userEntitlementResult = await userProvider.IsCurrentUserEntitledAsync(userUuid).ConfigureAwait(false);

                    // The entitlement result matters only for apps with the "User" install
                    // context. A failure blocks that app with InstallBlocked, raises an event,
                    // persists the blocked status and moves to the next app without queuing.
                    if (app.Value.ApplicationResponse.InstallContext == "User" && userEntitlementResult.IsFailure)
                    {
                        if (application != null)
                        {
                            application.Status = ValidationStatusCode.ApplicationBlocked;
                            application.Description = JsonConvert.SerializeObject(new AppResultDescription { AppErrorCode = AppErrorCode.InstallBlocked, Errors = "Invalid User Session" });
                        }

                        logger.LogError("Blocking app installation for {appIdentifier} since user session is invalid. {entitledUser}, {currentUser}", app.Value.ApplicationResponse.ApplicationIdentifier, userEntitlementResult.Value.EnrollmentUserSid, userEntitlementResult.Value.CurrentLoggedInUserSid);
                        var evt = EventExtensions.GetEvent(EventType.INSTALL_APPLICATION_FAILED, $"Invalid User Session.");
                        evt.AddApplicationDataAttributes(appInstallRequest);
                        await eventsHandler.HandleAsync(evt).ConfigureAwait(false);
                        //check if application != null because it is non-nullable helper would not be called only if null is passed as parameter.
                        if (application != null)
                        {
                            await PersistAppsInstallStatusFromValidationAsync(application.Uuid, appInstallRequest.Name, application.Status).ConfigureAwait(false);
                        }
                        continue;
                    }

                    // Rollback details are passed only when the request carries both a rollback
                    // build version and a rollback context; otherwise null goes to the queue call.
                    RollbackAppDetails rollbackAppDetails = null;

                    if (!string.IsNullOrEmpty(appInstallRequest.RollbackAppBuildVersion) && !string.IsNullOrEmpty(appInstallRequest.RollbackAppContext))
                    {
                        rollbackAppDetails = new RollbackAppDetails
                        {
                            RollbackAppBuildVersion = appInstallRequest.RollbackAppBuildVersion,
                            RollbackAppContext = appInstallRequest.RollbackAppContext
                        };
                    }

                    if (application != null)
                    {
                        // The install is recorded as UNKNOWN before the queue call, then
                        // overwritten with the mapped final status once the exit code is known.
                        await writeAheadHelper.PersistAppsStatusAsync(application.Uuid, appInstallRequest.Name,
                                    ResourceActionType.INSTALL, ResourceStatus.Entities.ResourceActionStatus.UNKNOWN).ConfigureAwait(false);
                    }
                    // Queues the generated payload together with the request, the optional
                    // rollback details and the encryption flag returned with the manifest.
                    var response = await fileHandler.QueueApplicationInstallationAsync(app.Value.ApplicationResponse, appInstallRequest, rollbackAppDetails, isCMEncryptionEnabled).ConfigureAwait(false);

                    // Any non-zero exit code raises a failure event carrying the process result
                    // and app details, whether or not a result entry exists.
                    if (response.ExitCode != 0)
                    {
                        var evt = EventExtensions.GetEvent(EventType.INSTALL_APPLICATION_FAILED, "Failed to queue application command for SFD agent.");
                        evt.AddDataAttributes(response);
                        evt.AddApplicationDataAttributes(appInstallRequest);
                        await eventsHandler.HandleAsync(evt).ConfigureAwait(false);
                    }

                    if (application != null)
                    {
                        if (response.ExitCode != 0)
                        {
                            // Exit code 2 is reported as blocked rather than queue-failed, with
                            // the deploy command's standard error in the description. It persists
                            // and continues so that the shared persist call below does not run a
                            // second time.
                            if (response.ExitCode == 2)
                            {
                                application.Status = ValidationStatusCode.ApplicationBlocked;
                                application.Description = JsonConvert.SerializeObject(new AppResultDescription
                                {
                                    AppErrorCode = AppErrorCode.ErrorFromSfd,
                                    Errors = response.StandardError
                                });

                                await PersistAppsInstallStatusFromValidationAsync(application.Uuid, appInstallRequest.Name, application.Status)
                                    .ConfigureAwait(false);
                                continue;
                            }
                            else
                            {
                                // Any other non-zero code, for example 1, gives
                                // ApplicationQueueForInstallFailed with the standard error
                                // attached.
                                application.Status = ValidationStatusCode.ApplicationQueueForInstallFailed;
                                application.Description = JsonConvert.SerializeObject(new AppResultDescription { AppErrorCode = AppErrorCode.ErrorFromSfd, Errors = response.StandardError });
                            }
                        }
                        else
                        {
                            // A zero exit code only means the install was queued, so the status is
                            // ApplicationQueueForInstall, not ApplicationInstalled.
                            application.Status = ValidationStatusCode.ApplicationQueueForInstall;

                            logger.LogDebug("Queued application installation using deploy cmd for application {ApplicationIdentifier}. Response is {@ProcessResult}", app.Key, response);
                        }

                        await PersistAppsInstallStatusFromValidationAsync(application.Uuid, appInstallRequest.Name, application.Status)
                        .ConfigureAwait(false);
                    }
                    else
                    {
                        logger.LogError("Could not add result to the InstallApplication result list. Queued application installation using deploy cmd for application {ApplicationIdentifier}. Response is {@ProcessResult}", app.Key, response);
                    }
                    rollbackAppDetails = null;

                }
                else
                {
                    // The name used for the persisted status comes from the request map when
                    // present, otherwise an empty string.
                    if (application != null)
                    {
                        application.Status = ValidationStatusCode.ApplicationBlocked;
                        application.Description = JsonConvert.SerializeObject(new AppResultDescription { AppErrorCode = AppErrorCode.InstallBlocked, Errors = app.Value.Reason });
                        await PersistAppsInstallStatusFromValidationAsync(application.Uuid,
                                appRequestMap.ContainsKey(app.Key) ? appRequestMap[app.Key].Name : string.Empty, application.Status)
                            .ConfigureAwait(false);
                    }
                    else
                    {
                        logger.LogError("Could not add result to the InstallApplication result list. Failed to fetch the response for the application {@ApplicationStatus}", app);
                    }
                }
            }

            // This is the same list changed above, so it holds every request, including those
            // never sent to the server.
            return result;
        }

        /// <summary>
        /// Pairs each request's result with the local detail that decides its handling; a null
        /// detail means there is no usable local copy. A request is left out only when
        /// EqualOrHigherVersionAppDetails finds an installed equal or higher version.
        /// </summary>
        private async Task<List<Tuple<ApplicationResult, ApplicationDetail>>> GetApplicationToProcessDetailsAsync(
                        IEnumerable<ApplicationProcessingRequest> appInstallRequests,
                        ICollection<ApplicationResult> appResults)
        {
            var applicationList = new List<Tuple<ApplicationResult, ApplicationDetail>>();   
            foreach (var appInstallRequest in appInstallRequests)
            {
                // Looked up by PackageIdentifier; a null return means there is no local record for
                // that package.
                var applicationDetails = await getApplicationStatus.GetAppStatusByUpgradeCodeAsync(appInstallRequest.PackageIdentifier).ConfigureAwait(false);
                // The result must match on both ProductCode and Uuid; if none matches, the tuple
                // holds a null result.
                var appStatus = appResults.FirstOrDefault(appresult => appresult.ProductCode == appInstallRequest.ProductCode && appresult.Uuid == appInstallRequest.Uuid);
                if (applicationDetails != null)
                {
                    var appDetail = EqualOrHigherVersionAppDetails(appInstallRequest, applicationDetails);
                    if (appDetail == null)
                    {
                        // With no equal-or-higher installed or installing copy, the request is
                        // judged by the detail with the same product code. When IsEvm is set, that
                        // detail's version must also equal the requested one under
                        // CompareAppVersions. If nothing matches, the null detail marks the app
                        // for installation.
                        var currentApp = applicationDetails.FirstOrDefault(app => app.Id == appInstallRequest.ProductCode && (!appInstallRequest.IsEvm || CompareAppVersions(app.Version, appInstallRequest.Version) == 0));
                        applicationList.Add(Tuple.Create(appStatus, currentApp));
                    }
                    else if (!appDetail.IsInstalled)
                    {
                        applicationList.Add(Tuple.Create(appStatus, appDetail));
                    }
                }
                else
                {
                    // applicationDetails is null in this branch, so the detail is always null and
                    // the app is treated as absent.
                    applicationList.Add(Tuple.Create(appStatus, applicationDetails?.FirstOrDefault()));
                }
            }
            return applicationList;
        }

        /// <summary>
        /// Only the first detail is examined, because both branches return inside the loop; an
        /// empty sequence gives null. A requested version of "latest" is matched by product code
        /// only, and any other version by parsed version.
        /// </summary>
        private ApplicationDetail EqualOrHigherVersionAppDetails(ApplicationProcessingRequest appProcessingRequest, IEnumerable<ApplicationDetail> applicationDetails)
        {
            foreach (var appDetail in applicationDetails)
            {
                if (appProcessingRequest.Version == "latest")
                {
                    return CheckIfSameVersionIsInstalled(appDetail, appProcessingRequest);
                }
                else
                {

                    return ProcessExistingVersionOfApplication(appDetail, appProcessingRequest);
                }
            }
            return null;
        }

        /// <summary>
        /// For "latest" requests, returns the detail when its Id equals the requested ProductCode
        /// and it is installed, installing or of Unknown status; versions are not compared.
        /// </summary>
        private ApplicationDetail CheckIfSameVersionIsInstalled(ApplicationDetail appDetail, ApplicationProcessingRequest appProcessingRequest)
        {
            // Check if the product code of the installed version and the application to be installed are same.
            if ((appProcessingRequest.ProductCode == appDetail.Id))
            {
                // Check if application is installed or in progress.
                if (appDetail.IsInstalled || ApplicationStatusValidator.CheckIfApplicationInstalling(appDetail.StatusReason) || appDetail.StatusReason == ApplicationStatusReason.Unknown)
                {
                    return appDetail;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the detail when its parsed version is equal to or higher than the requested one
        /// and it is installed, installing or Unknown. IsEvm requests accept only an exact version
        /// match.
        /// </summary>
        private ApplicationDetail ProcessExistingVersionOfApplication(ApplicationDetail appDetail, ApplicationProcessingRequest appProcessingRequest)
        {
            // A failed parse leaves the variable null. A null detail version makes the lifted
            // comparison below null, so the check fails and null is returned. A null requested
            // version counts as lower than any parsed detail version, since
            // Version.CompareTo(null) returns 1.
            Version.TryParse(appProcessingRequest.Version, out var appProcessingRequestVersion);
            Version.TryParse(appDetail.Version, out var appDetailVersion);

            // Example: installed 2.1.0 against requested 2.0.0 compares as 1, so a request without
            // IsEvm is skipped, while an IsEvm request gets null and falls back to the
            // exact-version search.
            if (appDetailVersion?.CompareTo(appProcessingRequestVersion) >= 0)
            {
                if (appDetail.IsInstalled || ApplicationStatusValidator.CheckIfApplicationInstalling(appDetail.StatusReason) || appDetail.StatusReason == ApplicationStatusReason.Unknown)
                {
                   
                    if (appProcessingRequest.IsEvm)
                    {
                        if (appDetailVersion?.CompareTo(appProcessingRequestVersion) != 0)
                        {
                            return null;
                        }
                        return appDetail;
                    }
                    else
                    {
                        string status = appDetail.IsInstalled ? Installed : InProgress;
                        logger.LogInformation("Skipping installation of app with Uuid-{Uuid}, PackageId -{id}, Version -{Version} as an equal or higher version is {status}", appProcessingRequest.Uuid, appProcessingRequest.PackageIdentifier, appProcessingRequest.Version, status);
                        return appDetail;

                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Selects the apps to send to the server: those with no local detail, those not installed
        /// with a failed or Managed status reason, and those with a deferred or Unknown status
        /// reason whatever IsInstalled says, because of how the || terms group. Maps each request
        /// Uuid to its DeploymentVersionUuid.
        /// </summary>
        private IDictionary<Guid, string> GetTheApplicationsToBeInstalled(List<Tuple<ApplicationResult, ApplicationDetail>> applicationList)
        {
            return applicationList
                .Where(x => x.Item2 == null ||
                        (!x.Item2.IsInstalled && (ApplicationStatusValidator.CheckIfApplicationInstallFailed(x.Item2.StatusReason)
                        || x.Item2.StatusReason == ApplicationStatusReason.Managed)) || x.Item2.StatusReason == ApplicationStatusReason.AppInstallDeferred ||
                        x.Item2.StatusReason == ApplicationStatusReason.Unknown)
                .ToDictionary(x => x.Item1.Uuid, x => x.Item1.DeploymentVersionUuid);
        }

        /// <summary>
        /// Picks not-installed apps whose status reason counts as installing; these are reported as
        /// queued and are never sent to the deploy command again.
        /// </summary>
        private IList<Guid> GetApplicationsInProgress(List<Tuple<ApplicationResult, ApplicationDetail>> applicationList)
        {
            return applicationList
                .Where(x => x.Item2 != null && !x.Item2.IsInstalled && ApplicationStatusValidator.CheckIfApplicationInstalling(x.Item2.StatusReason))
                .Select(x => x.Item1.Uuid)
                .ToList();
        }

        /// <summary>
        /// Fetches payloads for the given Uuids and maps each app identifier to either a generated
        /// payload (Complete) or a server reason (Pending); entries with any other status code are
        /// dropped. On fetch failure it returns a failed result with an empty map and the
        /// encryption flag false.
        /// </summary>
        private async Task<Result<(Dictionary<Guid, ApplicationResponseAndStatus> applications, bool isCMEncryptionEnabled)>> FetchApplicationManifestAsync(IDictionary<Guid, string> applications, AssignmentType assignmentType)
        {
            var manifest = await applicationPayloadProvider.GetApplicationPayloadAsync(applications.Keys.ToList(), assignmentType);
            logger.LogDebug("Application payloads fetch from the server {@Payloads}", manifest);

            var apps = new Dictionary<Guid, ApplicationResponseAndStatus>();
            if (manifest.IsSuccess)
            {
                var (appMetadataDetails, isCMEncryptionEnabled) = manifest.Value;
                var appMetadataModels = new List<AppMetadataModel>();

                foreach (var app in appMetadataDetails)
                {
                    if (app.Status.Code == AppStatus.Complete)
                    {
                        // The deployment version Uuid is taken from the caller's map by the parsed
                        // AppIdentifier, or is null when the server returns an identifier that was
                        // not requested. Guid.Parse throws on an identifier that is not a Guid.
                        var depVerUuid = applications.ContainsKey(Guid.Parse(app.App.AppIdentifier)) ? applications[Guid.Parse(app.App.AppIdentifier)] : null;

                        // VersionIdentifier is saved as the product code, and Target is left
                        // empty.
                        appMetadataModels.Add(new AppMetadataModel
                        {
                            PackageId = app.App.PackageIdentifier,
                            ProductCode = app.App.VersionIdentifier,
                            Version = app.App.Version,
                            ApplicationUuId = app.App.AppIdentifier,
                            Target = String.Empty,
                            Name = app.App.Name,
                            AppDeploymentVersionUuid = depVerUuid,
                            ApplicationSourceType = app.App.AppSourceType.ToString(),
                        });

                        // Set before serializing, so the generated payload carries the deployment
                        // version Uuid.
                        app.App.DeploymentVersionUuid = depVerUuid;
                        var responseAndStatus = new ApplicationResponseAndStatus
                        {
                            ApplicationResponse = hubPayloadGenerator.GeneratePayload(JsonConvert.SerializeObject(app.App)),
                            Status = AppStatus.Complete
                        };

                        // Add throws if the server returns the same identifier twice.
                        apps.Add(Guid.Parse(app.App.AppIdentifier), responseAndStatus);
                    }
                    else if (app.Status.Code == AppStatus.Pending)
                    {
                        var appMetatdaResponse = new ApplicationResponseAndStatus
                        {
                            Status = app.Status.Code,
                            Reason = app.Status.Reason,
                        };
                        apps.Add(Guid.Parse(app.App.AppIdentifier), appMetatdaResponse);
                    }
                }

                // Metadata is saved only when at least one Complete entry exists. It is saved
                // before the result returns, so it is stored before any install is queued.
                if (appMetadataModels.Count > 0)
                {
                    logger.LogDebug("Saving App Metadata : {@AppMetadata}", appMetadataModels);
                    await appMetadataProvider.UpdateApplicationUuidForProductCodeAsync(appMetadataModels).ConfigureAwait(false);
                }
                return Result.Ok((apps, isCMEncryptionEnabled));
            }
            logger.LogError("Failed to get application payload for application with identifiers - {@ApplicationIdentifiers}", applications);
            return Result.Fail((apps, false));
        }

        /// <summary>
        /// Returns the Version comparison when both strings parse, otherwise -1, so an unparseable
        /// version never counts as equal. Example: "1.0" against "1.0.0" gives -1, because the
        /// missing build number sorts below 0.
        /// </summary>
        private int CompareAppVersions(string versionA, string versionB)
        {
            if (Version.TryParse(versionA, out var parsedVersionA) && Version.TryParse(versionB, out var parsedVersionB))
            {
                return parsedVersionA.CompareTo(parsedVersionB);
            }
            return -1;
        }

        /// <summary>
        /// Maps the validation status to the install resource status and records it under the
        /// INSTALL action.
        /// </summary>
        private Task PersistAppsInstallStatusFromValidationAsync(Guid resourceUuid, string appName, ValidationStatusCode statusCode)
        {
            return writeAheadHelper.PersistAppsStatusAsync(resourceUuid, appName,
                ResourceActionType.INSTALL, statusCode.ToResourceActionStatusForInstall());
        }

        /// <summary>
        /// Delegates to ApplicationStatusValidator, the same check used when picking apps to
        /// install.
        /// </summary>
        public bool CheckIfApplicationInstallFailed(ApplicationStatusReason statusReason)
        {
            return ApplicationStatusValidator.CheckIfApplicationInstallFailed(statusReason);
        }

        /// <summary>
        /// Delegates to ApplicationStatusValidator, the same check used to find in-progress apps.
        /// </summary>
        public bool CheckIfApplicationInstalling(ApplicationStatusReason statusReason)
        {
            return ApplicationStatusValidator.CheckIfApplicationInstalling(statusReason);
        }
    }
}
