/*
 * Drives the agent's recovery after a PC refresh, using two string flags, Refresh and
 * Reinitialize, under SOFTWARE\\LANVAREN as state shared between runs and between the public
 * methods. AttemptRefreshAsync gets a status from PerformRestoreActionsAsync. That method checks
 * the local database file, the device UDID, the HMAC key and the server name, then asks for the
 * server-side enrollment status and posts to the pcrefresh endpoint. The status picks the outcome:
 * keep the flags for another attempt, reinitialize, unenroll and uninstall, or clear the flags and
 * raise PcRefreshSuccessEvent. Reinitialization takes two passes: the first sets the Reinitialize
 * flag and raises PcRefreshReinitializeEvent, and a later pass with the flag set runs a fresh
 * enrollment.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Unified.Helper;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Core.Business;
using System;
using System.Data;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Reassignment.Workflow;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.PcRefresh
{
    public class PcRefresh : IPcRefresh
    {
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IHelper helper;
        private readonly IUemSecureRestClient restClient;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IFetchEnrollmentStatus enrollmentStatusHelper;
        private readonly IUnifiedHelper unifiedHelper;
        private readonly IHandleEnrollment enrollmentHandler;
        private readonly IRegistryManager registryManager;
        private readonly IPcRefreshHelper pcRefreshHelper;
        private readonly IProfilexBusiness profilexBusiness;
        private readonly IWorkflowHelper workflowHelper;
        private readonly IUserMapBusiness userMapBusiness;
        private readonly ILogger<PcRefresh> logger;
        private readonly IHandleCommunication handleCommunication;

        public PcRefresh(IFileSystemWrapper fileSystemWrapper, IHelper helper, IUemSecureRestClient restClient,
            IAgentSettingBusiness agentSettingBusiness, IFetchEnrollmentStatus enrollmentStatusHelper,
            IUnifiedHelper unifiedHelper, IHandleEnrollment enrollmentHandler, IRegistryManager registryManager,
            IPcRefreshHelper pcRefreshHelper, IProfilexBusiness profilexBusiness, IWorkflowHelper workflowHelper,
            IUserMapBusiness userMapBusiness, IHandleCommunication handleCommunication, ILogger<PcRefresh> logger)
        {
            this.fileSystemWrapper = fileSystemWrapper;
            this.helper = helper;
            this.restClient = restClient;
            this.agentSettingBusiness = agentSettingBusiness;
            this.enrollmentStatusHelper = enrollmentStatusHelper;
            this.unifiedHelper = unifiedHelper;
            this.enrollmentHandler = enrollmentHandler;
            this.registryManager = registryManager;
            this.pcRefreshHelper = pcRefreshHelper;
            this.profilexBusiness = profilexBusiness;
            this.workflowHelper = workflowHelper;
            this.userMapBusiness = userMapBusiness;
            this.handleCommunication = handleCommunication;
            this.logger = logger;
        }


        public event Action PcRefreshSuccessEvent;
        public event Action PcRefreshReinitializeEvent;

        /// <summary>
        /// Only a stored value equal to "True", ignoring case, counts as refresh mode. A missing
        /// value gives false. A registry error is logged at debug level and also gives false, so
        /// callers never see an exception from this check.
        /// </summary>
        public bool IsRefreshMode()
        {
            try
            {
                return registryManager.GetValueFromRegistry(
                               "SOFTWARE\\LANVAREN", "Refresh")?.Equals("True", StringComparison.OrdinalIgnoreCase) ??
                       false;
            }
            catch (Exception exception)
            {
                logger.LogDebug("Unable to fetch Refresh status. Reason : {exception}", exception.Message);
            }

            return false;
        }

        /// <summary>
        /// Same rule as IsRefreshMode, but for the Reinitialize flag. PerformRestoreActionsAsync,
        /// AttemptCleanupBeforeReinitialize and AttemptToReinitializeAsync each branch on this
        /// result.
        /// </summary>
        public bool IsReinitializeMode()
        {
            try
            {
                return registryManager.GetValueFromRegistry(
                               "SOFTWARE\\LANVAREN", "Reinitialize")
                           ?.Equals("True", StringComparison.OrdinalIgnoreCase) ?? false;
            }
            catch (Exception exception)
            {
                logger.LogDebug("Unable to fetch Reinitialize status. Reason : {exception}",
                                 exception.Message);
            }

            return false;
        }

        public async Task AttemptRefreshAsync()
        {
            logger.LogInformation("AttemptRefreshAsync.");
            unifiedHelper.HandleShortcuts();
            var status = await PerformRestoreActionsAsync().ConfigureAwait(false);
            // Unknown and NetworkFailure leave both flags untouched, so IsRefreshMode still
            // reports true and a later call runs the whole restore sequence again.
            switch (status)
            {
                case PcRefreshStatusEnum.Unknown:
                case PcRefreshStatusEnum.NetworkFailure:
                    logger.LogInformation("Unknown/Network Failure, Restore will be attempted again.");
                    break;
                case PcRefreshStatusEnum.Reinitialize:

                    logger.LogInformation("Attempting to ReInitialize Evvino Intelligent Hub.");
                    await AttemptToReinitializeAsync().ConfigureAwait(false);
                    break;
                case PcRefreshStatusEnum.Unenroll:
                    // Both flags are removed before the uninstall starts, so IsRefreshMode and
                    // IsReinitializeMode report false from here on.
                    registryManager.DeleteFromRegistry("SOFTWARE\\LANVAREN", "Reinitialize");
                    registryManager.DeleteFromRegistry("SOFTWARE\\LANVAREN", "Refresh");

                    await UnenrollDeviceAsync().ConfigureAwait(false);
                    break;
                case PcRefreshStatusEnum.Success:
                    logger.LogInformation("EvviNo MDM Restore completed successfully.");
                    EventLogger.LogInformation("EvviNo MDM Restore completed successfully.", "");
                    // The migration marker is written before the flags are cleared. A failure
                    // there is only logged, so the flags are still removed and the success event
                    // still fires.
                    await SuppressAppsV2RegistryMigrationAsync().ConfigureAwait(false);
                    registryManager.DeleteFromRegistry("SOFTWARE\\LANVAREN", "Reinitialize");
                    registryManager.DeleteFromRegistry("SOFTWARE\\LANVAREN", "Refresh");
                    // The event fires only after both flags are deleted, so a subscriber already
                    // sees IsRefreshMode as false.
                    if (PcRefreshSuccessEvent != null)
                    {
                        PcRefreshSuccessEvent?.Invoke();
                    }

                    break;
            }
        }

        /// <summary>
        /// Sets IsAppsV2DataMigratedV2 in HubConfigurations to true so the AppsV2 registry
        /// migration is skipped; the log text gives the reason, that the hub cache is not restored
        /// by a refresh. Exceptions are logged and not rethrown.
        /// </summary>
        public async Task SuppressAppsV2RegistryMigrationAsync()
        {
            try
            {
                await handleCommunication.SetDataAsync("HubConfigurations", "IsAppsV2DataMigratedV2",
                    true).ConfigureAwait(false);
                logger.LogInformation("Marked IsAppsV2DataMigratedV2 true after PC Refresh. AppsV2 registry migration will be skipped because hubCache is not restored.");
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Failed to mark IsAppsV2DataMigratedV2 after PC Refresh.");
            }
        }

        /// <summary>
        /// Does nothing unless the Reinitialize flag is set. The agent data directory is deleted
        /// recursively. If the first attempt throws, it is tried exactly once more, and a second
        /// failure is logged without stopping the registry steps below.
        /// </summary>
        public void AttemptCleanupBeforeReinitialize()
        {
            if (IsReinitializeMode())
            {
                logger.LogDebug("Deleting Data Folder and Registry.");
                try
                {
                    fileSystemWrapper.DeleteDirectory(helper.AgentDataPath, true);
                }
                catch (Exception)
                {
                    try
                    {
                        fileSystemWrapper.DeleteDirectory(helper.AgentDataPath, true);
                    }
                    catch (Exception e)
                    {
                        logger.LogError(e, "Deleting data folder from path failed.");
                    }
                }

                // Deleting the whole subtree also removes the OMADM backup UDID. Writing Refresh
                // and Reinitialize back afterwards keeps both flags set, so the next
                // AttemptRefreshAsync returns Reinitialize straight away and runs the
                // fresh-enrollment pass.
                registryManager.DeleteSubTree("SOFTWARE\\LANVAREN");
                registryManager.AddOrUpdateToRegistry("SOFTWARE\\LANVAREN", "Refresh", "True");
                registryManager.AddOrUpdateToRegistry("SOFTWARE\\LANVAREN", "Reinitialize", "True");
            }
        }

        /// <summary>
        /// Fallback source for the UDID, read only when the handler returns a blank one.
        /// </summary>
        private string FetchUdidFromRegistryBackup()
        {
            return registryManager.GetValueFromRegistry("SOFTWARE\\LANVAREN", "OMADM");
        }

        private async Task UnenrollDeviceAsync()
        {
            // The current UDID is written into the MDM DeviceClientId value before the installer
            // program is uninstalled by its display name.
            var udid = await unifiedHelper.Handler.FetchDeviceUdidAsync().ConfigureAwait(false);
            registryManager.AddOrUpdateToRegistry("SOFTWARE\\Microsoft\\Provisioning\\OMADM\\MDMDeviceID", "DeviceClientId", udid);
            helper.UninstallProgram("EvviNo Intelligent Hub Installer");
        }

        private async Task<PcRefreshStatusEnum> PerformRestoreActionsAsync()
        {
            try
            {
                // The Reinitialize flag or a missing database file decides the result before any
                // UDID lookup or network call.
                if (IsReinitializeMode() || !fileSystemWrapper.IsFileExists(helper.DbFilePath))
                {
                    return
                        PcRefreshStatusEnum.Reinitialize;
                }

                var udid = await unifiedHelper.Handler.FetchDeviceUdidAsync().ConfigureAwait(false);
                logger.LogDebug("UDID : {udid}", udid);

                logger.LogDebug("Helper : {helper}", helper);
                var serverHostName = helper.GetServerName();
                // The HMAC key is only tested for blankness here. It is not passed to any call in
                // this method.
                var hmacKey = await unifiedHelper.Handler.FetchHMacKeyAsync().ConfigureAwait(false);

                // A blank UDID from the handler is replaced with the OMADM registry backup. If
                // that is also blank, the check below returns Reinitialize.
                if (string.IsNullOrWhiteSpace(udid))
                {
                    logger.LogError("Could not obtain UDID from DB, trying to fetch UDID from registry.");
                    udid = FetchUdidFromRegistryBackup();
                }

                if (string.IsNullOrWhiteSpace(udid))
                {
                    logger.LogError("Failed to fetch UDID, ReInitializing Agent.");
                    return PcRefreshStatusEnum.Reinitialize;
                }

                // A blank HMAC key or server name means the device cannot be restored as it is, so
                // the agent reinitializes without contacting the server.
                if (string.IsNullOrWhiteSpace(hmacKey) ||
                    string.IsNullOrWhiteSpace(serverHostName))
                {
                    return PcRefreshStatusEnum.Reinitialize;
                }

                var enrollmentStatus = await enrollmentStatusHelper.GetEnrollmentStatusAsync(udid).ConfigureAwait(false);
                logger.LogInformation("Enrollment Status of the device : {enrollmentStatus}", enrollmentStatus);

                // C# applies default only when no case matches, whatever its position. Every
                // status other than UNKNOWN and ENROLLED therefore leads to Unenroll.
                switch (enrollmentStatus)
                {
                    case AwEnrollmentStatus.UNKNOWN:
                        return PcRefreshStatusEnum.NetworkFailure;
                    default:
                        logger.LogError("Device Not Enrolled on the server. Unenrolling the device.");
                        EventLogger.LogError("Device not Enrolled on EvviNo, Uninstalling the agent.");
                        return PcRefreshStatusEnum.Unenroll;
                    case AwEnrollmentStatus.ENROLLED:
                        var refreshResponse = await GetResponseFromRefreshApiAsync().ConfigureAwait(false);
                        logger.LogInformation("Refresh API Response : {refreshResponse}", refreshResponse);
                        // Mapping, traced from GetResponseFromRefreshApiAsync: 403 gives
                        // HmacValidationFailed and then Reinitialize; 404 gives NotFound and then
                        // Unenroll; 422 gives Reinitialize; any other non-success status gives
                        // NetworkFailure; an exception gives Unknown and then Reinitialize.
                        switch (refreshResponse)
                        {
                            case RefreshApiStatusCode.NetworkErrors:
                                return PcRefreshStatusEnum.NetworkFailure;
                            case RefreshApiStatusCode.Unknown:
                            case RefreshApiStatusCode.HmacValidationFailed:
                            case RefreshApiStatusCode.UnprocessableEntity:
                                return PcRefreshStatusEnum.Reinitialize;
                            case RefreshApiStatusCode.NotFound:
                                return PcRefreshStatusEnum.Unenroll;
                            // Only RefreshApiStatusCode.Success reaches this branch. The steps run
                            // in order: the UDID is fetched again and written to DeviceClientId, a
                            // DM check-in is forced, profile metadata is cleared, and workflow
                            // status is refreshed. An exception in any step falls to the general
                            // catch and yields Unknown, which is retried later.
                            default:
                                var newUdid = await unifiedHelper.Handler.FetchDeviceUdidAsync().ConfigureAwait(false);
                                registryManager.AddOrUpdateToRegistry("SOFTWARE\\Microsoft\\Provisioning\\OMADM\\MDMDeviceID", "DeviceClientId",
                                                                       newUdid);
                                await unifiedHelper.Handler.ForceDmCheckInAsync().ConfigureAwait(false);
                                await DeleteAllInstalledProfilesMetadataAsync().ConfigureAwait(false);
                                await workflowHelper.RefreshWorkflowStatusAsync().ConfigureAwait(false);
                                return PcRefreshStatusEnum.Success;
                        }
                }
            }
            catch (DataException exception)
            {
                logger.LogError(exception, "Failed to restore Database.");
                return PcRefreshStatusEnum.Reinitialize;
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Exception");
            }

            return PcRefreshStatusEnum.Unknown;
        }

        /// <summary>
        /// The hub profile records are deleted first, and the result is only logged. Then the
        /// device and active-user node cache keys under LanvaRenMDM are made to exist; the log text
        /// says an existing empty key forces profile installation instead of auto-hydration.
        /// </summary>
        private async Task DeleteAllInstalledProfilesMetadataAsync()
        {
            var profilesDeleted = await profilexBusiness.DeleteAllProfilesAsync().ConfigureAwait(false);
            logger.LogDebug("Deleting all hub profiles for PcRefresh was successful - {IsSuccess}", profilesDeleted);

            // The base key is disposed in finally, so its handle is released even if the SID
            // lookup or a key operation throws.
            var localMachineKey = registryManager.OpenBaseKey(RegistryHive.LocalMachine);

            try
            {
                var nodesKey = registryManager.OpenSubKey(localMachineKey,
                                                "SOFTWARE\\Microsoft\\Provisioning\\NodeCache\\CSP\\Device\\LanvaRenMDM\\Nodes", true);
                // The opened key only serves as an existence check. It is disposed either way, and
                // a newly created key is disposed at once.
                if (nodesKey == null)
                {
                    logger.LogDebug("Node cache registry does not exist, creating it to force trigger profile installation and prevent auto-hydration.");
                    registryManager.CreateSubKey(localMachineKey,
                        "SOFTWARE\\Microsoft\\Provisioning\\NodeCache\\CSP\\Device\\LanvaRenMDM\\Nodes")?.Dispose();
                }
                nodesKey?.Dispose();

                var curUserSid = await userMapBusiness.GetActiveUserSidAsync().ConfigureAwait(false);
                // The active user's SID takes the place where the device path has "Device". For
                // example, SID S-1-5-21-1-2-3-1001 gives
                // ...\\NodeCache\\CSP\\S-1-5-21-1-2-3-1001\\LanvaRenMDM\\Nodes.
                var userCacheKey = string.Format("SOFTWARE\\Microsoft\\Provisioning\\NodeCache\\CSP\\{0}\\LanvaRenMDM\\Nodes", curUserSid);
                var userKey = registryManager.OpenSubKey(localMachineKey, userCacheKey, true);
                if (userKey == null)
                {
                    logger.LogDebug("User node cache registry does not exist, creating it to force trigger profile installation and prevent auto-hydration.");
                    registryManager.CreateSubKey(localMachineKey,
                                         userCacheKey)?.Dispose();
                }
                userKey?.Dispose();
            }
            finally
            {
                localMachineKey?.Dispose();
            }
        }

        private async Task<RefreshApiStatusCode> GetResponseFromRefreshApiAsync()
        {
            try
            {
                var refreshUrl = "https://" + helper.GetServerName() + "/deviceservices/pcrefresh";
                logger.LogDebug("Refresh URL : {refreshUrl}", refreshUrl);
                var enrollmentTokenFromDb = await agentSettingBusiness.GetSettingsAsync("DmEnrollmentToken").ConfigureAwait(false);
                var enrollmentToken = enrollmentTokenFromDb?.Value;
                // The stored token is used only when it is exactly 5 characters long. Otherwise it
                // is read from the OMA-DM sync address by the helper, which also saves it. The
                // helper returns an empty string on failure, and that empty token is still posted.
                if (string.IsNullOrWhiteSpace(enrollmentToken) ||
                    enrollmentToken.Length != 5)
                {
                    enrollmentToken = await pcRefreshHelper.FetchAndSaveDmEnrollmentTokenAsync().ConfigureAwait(false);
                }

                var dmInfo = await unifiedHelper.Handler.FetchDeviceUdidAsync().ConfigureAwait(false);
                var deviceType = unifiedHelper.Handler.GetDeviceType();
                var postBody = new JObject { { "udid", JValue.CreateString(dmInfo) }, { "devicetype", deviceType }, { "enrollmenttoken", JValue.CreateString(enrollmentToken) } };
                // Only the cloned copy has its token masked, for logging. The body that is posted
                // keeps the real token.
                var loggedBody = (JObject)postBody.DeepClone();
                loggedBody["enrollmenttoken"] = "***";
                logger.LogInformation("Refresh API post body : {content}", loggedBody.ToString());
                var response = await restClient.PostAsJsonAsync(refreshUrl, postBody).ConfigureAwait(false);

                if (!response.IsSuccessStatusCode)
                {
                    switch (response.StatusCode)
                    {
                        case HttpStatusCode.Forbidden:
                            return RefreshApiStatusCode.HmacValidationFailed;
                        case HttpStatusCode.NotFound:
                            return RefreshApiStatusCode.NotFound;
                        // 422 is given as a cast from its number.
                        case (HttpStatusCode)422:
                            return RefreshApiStatusCode.UnprocessableEntity;
                        default:
                            return RefreshApiStatusCode.NetworkErrors;
                    }
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Exception");
                return RefreshApiStatusCode.Unknown;
            }

            return RefreshApiStatusCode.Success;
        }

        /// <summary>
        /// On the first pass, without the flag, this method only sets Reinitialize and notifies
        /// subscribers. On a later pass with the flag set, it runs a fresh enrollment and clears
        /// the flag only if that enrollment succeeds, so a failed enrollment is tried again on the
        /// next call.
        /// </summary>
        private async Task AttemptToReinitializeAsync()
        {
            if (IsReinitializeMode())
            {
                if (await enrollmentHandler.HandleFreshEnrollmentAsync(false).ConfigureAwait(false))
                {
                    logger.LogInformation("ReInitializing Evvino Intelligent Hub Successfull.");
                    registryManager.DeleteFromRegistry("SOFTWARE\\LANVAREN", "Reinitialize");
                }
                else
                {
                    logger.LogError("ReInitializing Evvino Intelligent Hub Failed.");
                }
            }
            else
            {
                logger.LogInformation("Adding reInitialize registry key and restarting sevice.");
                registryManager.AddOrUpdateToRegistry("SOFTWARE\\LANVAREN", "Reinitialize", "True");
                if (PcRefreshReinitializeEvent != null)
                {
                    PcRefreshReinitializeEvent?.Invoke();
                }
            }
        }

        /// <summary>
        /// Unknown is the enum's zero value. PerformRestoreActionsAsync maps each member to a
        /// PcRefreshStatusEnum outcome.
        /// </summary>
        private enum RefreshApiStatusCode
        {
            Unknown,
            Success,
            HmacValidationFailed,
            NetworkErrors,
            NotFound,
            UnprocessableEntity
        }
    }
}
