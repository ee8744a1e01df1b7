/*
 * Builds installation statuses for the apps returned by the application helper service. It keeps
 * only apps that are device-level, or user-level for the current user SID. If an app's deployment
 * stage is not DsNone, its status comes from the app data alone. Otherwise it looks up a
 * deployment operation by operation id and builds the status from that operation, leaving the app
 * out when no operation is found. Any exception is logged, and whatever statuses were collected up
 * to that point are returned.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.Services
{
    public class ApplicationInstallationService : IApplicationInstallationService
    {

        private ILogger<ApplicationInstallationService> logger { get; }

        private IApplicationHelperService applicationDataService { get; }
        private IHubDataService<DeploymentOperation> DeploymentOperationService { get; }

        private IAppSettings AppSettings { get; }


        public ApplicationInstallationService(ILogger<ApplicationInstallationService> logger, IApplicationHelperService applicationDataService
            , IHubDataService<DeploymentOperation> deploymentOperationService, IAppSettings appSettings)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(applicationDataService, nameof(applicationDataService));
            Validator.ValidateObject(deploymentOperationService, nameof(deploymentOperationService));
            Validator.ValidateObject(appSettings, nameof(appSettings));
            this.logger = logger;
            this.applicationDataService = applicationDataService;
            DeploymentOperationService = deploymentOperationService;
            AppSettings = appSettings;
        }


        /// <summary>
        /// Never throws: a null app list gives an empty list, and a failure partway through the
        /// loop returns the statuses added before it.
        /// </summary>
        public async Task<List<ApplicationInstallationStatus>> GetAll()
        {
            var applicationInstallationStatuses = new List<ApplicationInstallationStatus>();
            try
            {
                var userSID = AppSettings.UserSid;
                var applicationsApps = await applicationDataService.GetAllAppsAsync().ConfigureAwait(false);
                if (applicationsApps == null)
                {
                    return applicationInstallationStatuses;
                }

                foreach (var applicationData in applicationsApps)
                {
                    // When the user SID is null or empty, the user-level check is skipped, so only
                    // apps for which IsDeviceLevelApp is true are kept.
                    if (applicationData.IsDeviceLevelApp() || (!string.IsNullOrEmpty(userSID) && applicationData.IsUserLevelAppAndForCurrentUser(userSID)))
                    {
                        logger.LogInformation("Application Data {AppData}", applicationData.ToString());
                        if (applicationData.Stage != DeploymentStage.DsNone)
                        {
                            applicationInstallationStatuses.Add(applicationData.GetApplicationInstallationStatus());
                        }
                        else
                        {
                            // Prefers RunningOperationId and falls back to LastResult's
                            // LastOperationId, which is null when LastResult is null; for example,
                            // an empty running id with a last operation id of "op7" looks up
                            // "op7".
                            var operationId = string.IsNullOrEmpty(applicationData.RunningOperationId) ? applicationData.LastResult?.LastOperationId: applicationData.RunningOperationId;

                            // An app with no usable operation id, or whose operation lookup
                            // returns null, adds no status at all.
                            if (!string.IsNullOrEmpty(operationId))
                            {
                                var deploymentOperation = await DeploymentOperationService.Get(operationId).ConfigureAwait(false);

                                if (deploymentOperation != null)
                                {
                                    logger.LogInformation("Deployment Operation status {AppOperation}", deploymentOperation.ToString());
                                    applicationInstallationStatuses.Add(applicationData.GetApplicationInstallationStatus(deploymentOperation));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception while gettings all apps from hub cache.");
            }

            return applicationInstallationStatuses;
        }
    }
}
