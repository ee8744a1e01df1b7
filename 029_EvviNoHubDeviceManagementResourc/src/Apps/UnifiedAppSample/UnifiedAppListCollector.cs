/*
 * Builds the raw application data for one sample. It reads the active user, collects installed
 * (inventory) apps unless the privacy choice forbids it, then collects the apps the management
 * service deployed, and stores both lists as separate Result values on one AppCollectionEntity.
 * Inventory collection runs first because it may clear the entity's UserUuid, and that cleared
 * value then makes the managed-app lookup load only device-scoped apps. Each step catches its own
 * exceptions and records a failed Result with an empty list, so one failing list does not discard
 * the other. Only an error outside those steps fails the whole collection.
 */
using LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities;
using Core.Business;
using Core.Model;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppListSample;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using EvviNo.Hub.Logging;

namespace EvviNo.Hub.DeviceManagementResources.Apps.UnifiedAppSample
{
    /// <inheritdoc />
    public class UnifiedAppListCollector : IUnifiedApplistCollector
    {
        private readonly IApplicationDataProvider _applicationDataProvider;
        private readonly IManagedApplicationProvider _managedApplicationProvider;
        private readonly IHandleBranchCacheData _branchCacheDataHandler;
        private readonly IUserMapBusiness _userMapBusiness;
        private readonly IHelper _helper;
        private readonly ISfdUtility _sfdUtility;
        private readonly ILogger<UnifiedAppListCollector> _logger;
        private readonly IUnifiedHandler _unifiedHandler;

        public UnifiedAppListCollector(
            IApplicationDataProvider applicationDataProvider,
            IManagedApplicationProvider managedApplicationProvider,
            IHandleBranchCacheData branchCacheDataHandler,
            IUserMapBusiness userMapBusiness,
            IHelper helper,
            ISfdUtility sfdUtility,
            ILogger<UnifiedAppListCollector> logger,
            IUnifiedHandler unifiedHandler)
        {
            _applicationDataProvider = applicationDataProvider;
            _managedApplicationProvider = managedApplicationProvider;
            _userMapBusiness = userMapBusiness;
            _helper = helper;
            _sfdUtility = sfdUtility;
            _logger = logger;
            _branchCacheDataHandler = branchCacheDataHandler;
            _unifiedHandler = unifiedHandler;
        }

        /// <inheritdoc />
        public async Task<Result<AppCollectionEntity>> CollectAllAppDataAsync(bool collectUnmanagedAppData)
        {
            // The entity is filled step by step; on an unexpected exception a fresh empty entity
            // is returned in a failed Result instead of this partly filled one.
            var collectedAppData = new AppCollectionEntity();

            try
            {
                var activeUserModel = await _userMapBusiness.GetActiveUserModelAsync().ConfigureAwait(false);
                var agentBehaviorType = await _unifiedHandler.GetAgentBehaviourTypeAsync().ConfigureAwait(false);
                // Only the OnlyHub behaviour type restricts the managed lookup to hub-targeted
                // apps; every other value passes false.
                var loadOnlyHubTargetedApps = agentBehaviorType == AgentBehaviourType.OnlyHub;
                // Set before inventory collection so that GetInventoryAppsAsync can clear it when
                // the sample turns out to be device-only.
                collectedAppData.UserUuid = activeUserModel.UserUuid;
                if (collectUnmanagedAppData)
                {
                    collectedAppData.InventoryAppsCollection = await GetInventoryAppsAsync(collectedAppData, activeUserModel.UserSid).ConfigureAwait(false);
                }
                else
                {
                    _logger.LogDebug("Privacy setting enabled for app list, skipping inventory collection");
                    // With the privacy setting on, the inventory list is a successful empty list
                    // rather than a failure, so the builder still produces a sample made of
                    // managed apps only.
                    collectedAppData.InventoryAppsCollection = Result.Ok(new List<ApplicationData>());
                }

                // The third argument is evaluated after inventory collection. For example, when no
                // user is logged on, the inventory step sets UserUuid to null, so
                // loadOnlyDeviceApps becomes true. With privacy on, it is true only if the active
                // user model had no UUID.
                await GetManagedAppsAsync(
                    collectedAppData, 
                    activeUserModel.UserSid, 
                    collectedAppData.UserUuid is null, 
                    collectUnmanagedAppData,
                    loadOnlyHubTargetedApps).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "The App data collection failed.");
                return Result.Fail(new AppCollectionEntity());
            }

            return Result.Ok(collectedAppData);
        }

        private async Task<Result<List<ApplicationData>>> GetInventoryAppsAsync(
            AppCollectionEntity appCollectionEntity, 
            string userSid)
        {
            try
            {
                // No logged-on user means the inventory is read in device context.
                var isDeviceContext = _helper.IsLoggedOn() == false;
                var inventoryAppsCollection = ((await _applicationDataProvider.GetApplicationsAsync(userSid, isDeviceContext, true, true, true, false, true).ConfigureAwait(false))).ToList();

                // The user UUID is dropped either in device context or when no collected app is
                // user scoped; a single user-scoped app keeps it. An empty list also drops it,
                // since Any returns false.
                if (isDeviceContext || !inventoryAppsCollection.Any(app => app.IsDeviceScope is false))
                {
                    appCollectionEntity.UserUuid = null!;
                }
                // Remove HUBW_Dummy_User_App, which is a dummy app.
                inventoryAppsCollection = inventoryAppsCollection
                                          .Where(x => !string.Equals(x.Name, "HUBW_Dummy_User_App", StringComparison.OrdinalIgnoreCase)).ToList();

                _logger.LogDebug(
                    "Inventory apps collected, count : {count}, apps : {@apps} for user : {userSid}",
                    inventoryAppsCollection?.Count,
                    inventoryAppsCollection,
                    userSid);

                return Result.Ok(inventoryAppsCollection);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Inventory collection failed for user : {userSid}", userSid);
                // A failure here is reported only through the returned Result; the caller still
                // goes on to collect managed apps.
                return Result.Fail(new List<ApplicationData>());
            }
        }

        private async Task GetManagedAppsAsync(AppCollectionEntity appCollectionEntity, 
            string userSid, 
            bool loadOnlyDeviceApps, 
            bool collectUnmanagedAppData,
            bool loadOnlyHubTargetedApps)
        {
            try
            {
                // The third argument is fixed to true; the other flags come from the caller.
                var managedAppsOrFailure =
                    await _managedApplicationProvider.GetAppsAsync(userSid, loadOnlyDeviceApps, true, loadOnlyHubTargetedApps).ConfigureAwait(false);

                if (managedAppsOrFailure.IsFailure)
                {
                    // A provider failure becomes a failed Result with an empty list, which the
                    // builder turns into a partial sample of inventory apps only.
                    appCollectionEntity.ManagedAppsCollection = Result.Fail(new List<ManagedApp>());
                    return;
                }

                var managedApps = managedAppsOrFailure.Value;
                _logger.LogDebug(
                    "Managed apps collected, count : {count}, apps : {@apps} for user : {userSid}",
                    managedApps.Count,
                    managedApps,
                    userSid);
                //adding p2p cache statistics to installed exe apps
                if (await _branchCacheDataHandler.IsBranchCacheEnabledAsync().ConfigureAwait(false))
                {
                    // Only managed apps whose status equals Installed (ignoring case) and whose
                    // type is Exe get branch-cache peer statistics, looked up by product code; the
                    // apps in the list are updated in place.
                    foreach (var app in managedApps)
                    {
                        if (string.Equals(app.Status, ApplicationStatus.Installed.ToString(), StringComparison.OrdinalIgnoreCase)
                            && app.Type == VELVEREN.Win32.Agent.Entity.ApplicationDetails.ReportedType.Exe)
                        {
                            app.P2PCacheStatistics = _branchCacheDataHandler.GetP2PStatistics(app.ProductCode);
                        }
                    }
                   
                    _logger.LogDebug("Updated managed apps with branch cache, apps : {@apps}", managedApps);
                }

                // When inventory is skipped for privacy, the Sfd agent is added here as a managed
                // app. When inventory is collected, any inventory entry carrying its name is
                // marked managed by the builder instead.
                if (collectUnmanagedAppData is false)
                {
                    //Add EvviNoSfdAgent specifically to managed apps
                    var sfdManagedApp = CreateSfdManagedApp();
                    if (sfdManagedApp != null)
                    {
                        managedApps.Add(sfdManagedApp);
                    }
                }

                appCollectionEntity.ManagedAppsCollection = Result.Ok(managedApps.ToList());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Managed app collection failed for user : {userSid}", userSid);
                appCollectionEntity.ManagedAppsCollection = Result.Fail(new List<ManagedApp>());
            }
        }

        /// <summary>
        /// Returns null when the registry holds no version or only whitespace, so nothing is added;
        /// otherwise builds a device-scoped, installed entry whose version is the registry value.
        /// </summary>
        private ManagedApp CreateSfdManagedApp()
        {
            var sfdVersion = _sfdUtility.GetSfdVersionFromRegistry();
            if (string.IsNullOrWhiteSpace(sfdVersion))
            {
                return null;
            }

            return new ManagedApp
            {
                Name = "EvviNo SfdAgent",
                BundleIdentifier = "com.lanvaren.appdeployment",
                IsDeviceScope = true,
                Status = ApplicationStatus.Installed.ToString(),
                Version = sfdVersion,
                IsInstalled = true
            };
        }
    }
}
