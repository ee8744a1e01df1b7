/*
 * Decides whether the Hub UI opens full screen, silently, or not at all. LaunchHubAsync requires
 * an initialized agent; for non-staging users TryLaunchHubAsync weighs a server feature flag, a
 * local setting and a per-user viewed flag in the HubConfigurations store. If no full-screen
 * launch happened and a silent one was requested, the user session and the Hub UI version fetched
 * over IPC gate a windowed silent launch. SuspendLaunchHubAsync sets the same per-user flag, which
 * stops later full-screen launches.
 */
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Unified.Helper;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RegistrationStatus;
using VELVEREN.Win32.Utilities.UserInterface;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Win32Agent.Business.HubHandlers;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using Core.Business;
using Core.Model;
using IHelper = VELVEREN.Win32.Utilities.GenericHelper.IHelper;
using EvviNo.Hub.Logging;

namespace EvviNo.Hub.Win32Agent.Business.Utilities
{
    public class AutoLaunchHubHandler : IAutoLaunchHubHandler, IHubMessageHandler
    {
        private readonly IHandleRegistrationStatus registrationStatus;
        private readonly IIpcHelper ipcHelper;
        private readonly IHandleCommunication communicationHandler;
        private readonly IInitializeUserInterface initializeUserInterface;
        private readonly IHelper helper;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IUserMapBusiness userMapBusiness;
        private readonly ILogger<AutoLaunchHubHandler> logger;

        /// <summary>
        /// Chains to the private constructor first, so the logger comes from Log.CreateLogger
        /// rather than from injection.
        /// </summary>
        public AutoLaunchHubHandler(IHandleRegistrationStatus registrationStatus,
            IHandleCommunication communicationHandler, IInitializeUserInterface initializeUserInterface,
            IHelper helper, IIpcHelper ipcHelper, IAgentSettingBusiness agentSettingBusiness, IUserMapBusiness userMapBusiness)
            : this(Log.CreateLogger<AutoLaunchHubHandler>())
        {
            this.registrationStatus = registrationStatus;
            this.communicationHandler = communicationHandler;
            this.initializeUserInterface = initializeUserInterface;
            this.helper = helper;
            this.ipcHelper = ipcHelper;
            this.agentSettingBusiness = agentSettingBusiness;
            this.userMapBusiness = userMapBusiness;
        }

        private AutoLaunchHubHandler(ILogger<AutoLaunchHubHandler> logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// isReassignmentCompleted is passed to the full-screen path to bypass the active-user
        /// check; isSilentLaunch only allows the silent fallback and never blocks a full-screen
        /// launch.
        /// </summary>
        public async Task LaunchHubAsync(bool isReassignmentCompleted = false, bool isSilentLaunch = false)
        {
            try
            {
                var agentInitialized = await registrationStatus.IsAgentInitializedAsync().ConfigureAwait(false);
                var stagingUser = await registrationStatus.IsStagingUserAsync().ConfigureAwait(false);

                if (!agentInitialized)
                {
                    logger.LogInformation("Skipping launch of Hub AgentInitialized- {AgentInitialized}", agentInitialized);
                    return;
                }

                logger.LogInformation("StagingUser: {stagingUser}; Silentlaunch: {isSilentLaunch}", stagingUser, isSilentLaunch);
                // Staging users skip the full-screen path entirely but can still reach the silent
                // launch below.
                if (!stagingUser)
                {
                    // True means a full-screen launch was issued, so the silent path is skipped.
                    if (await TryLaunchHubAsync(isReassignmentCompleted).ConfigureAwait(false))
                        return;
                }

                // The conditions short-circuit left to right, so the session check and the IPC
                // version query run only when a silent launch was asked for, and the IPC query
                // only for a valid session.
                if (isSilentLaunch && await helper.IsValidUserSessionAsync().ConfigureAwait(false) && await CanLaunchSilentlyAsync().ConfigureAwait(false))
                {
                    await LaunchHubSilentlyAsync().ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                // Any exception is logged here, so callers never see a faulted task.
                logger.LogError(e, "Failed to launch Hub");
            }
        }

        /// <summary>
        /// Returns true only when the IPC peer reports an installed Hub UI version at or above
        /// 24.10; a missing response, an unparsable or null version, a lower version, or any
        /// exception all yield false.
        /// </summary>
        private async Task<bool> CanLaunchSilentlyAsync()
        {
            try
            {
                string hubUiVersionString = null;
                var ipcEntity = new IpcEntity
                {
                    IpcTypes = IpcTypes.IpcFromClientSide,
                    RequestObject = new IpcLaunchProcessAndMonitorOutputObject
                    {
                        OperationType = OperationType.GetHubUiVersion
                    }
                };

                var ipcResponse = await ipcHelper.DelegateToIpcAsync(ipcEntity).ConfigureAwait(false);

                if (ipcResponse == null)
                {
                    logger.LogDebug("No response from IPC");
                    return false;
                }

                // The response object is turned into text and read as a JSON-serialized Version; a
                // null or malformed string throws, which the catch turns into false.
                hubUiVersionString = ipcResponse?.Response?.ToString();
                var installedUiVersion = JsonConvert.DeserializeObject<Version>(hubUiVersionString);
                // default(Version) is null, so this rejects a response whose JSON was literally
                // null.
                if (installedUiVersion == default(Version))
                {
                    logger.LogDebug("Invalid ui version");
                    return false;
                }

                logger.LogInformation("Received HubUiVersion from jalsaTro {installedUiVersion}", installedUiVersion);
                // The 24.10 threshold is passed first and the installed version second; a result
                // of zero or below counts as new enough.
                if (GenericExtension.CompareUsingFirstThree(new Version(24, 10), installedUiVersion) <= 0)
                {
                    logger.LogInformation("Rebranded Hub ui version is installed");
                    return true;
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Unable to get hub ui installed version");
            }
            return false;
        }

        /// <summary>
        /// Every hub message, whatever its content, triggers a launch attempt with default
        /// arguments, so neither the reassignment bypass nor the silent fallback applies.
        /// </summary>
        public async Task HandleMessageAsync(HubMessage hubMessage)
        {
            await LaunchHubAsync().ConfigureAwait(false);
        }

        public async Task RefreshHubAsync()
        {
            try
            {
                await communicationHandler.PublishEventAsync("Evteto.Hub.Sync").ConfigureAwait(false);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to intimate Hubto refresh itself");
            }
        }
        
        public async Task SuspendLaunchHubAsync()
        {
            try
            {
                var agentInitialized = await registrationStatus.IsAgentInitializedAsync().ConfigureAwait(false);
                var stagingUser = await registrationStatus.IsStagingUserAsync().ConfigureAwait(false);
                if (!agentInitialized || stagingUser)
                {
                    logger.LogInformation("Skipping suspend of launch Hub. {agentInitialized}, {stagingUser}",
                        agentInitialized, stagingUser);

                    return;
                }

                // Suspension applies unless both the server feature flag and the local setting,
                // read with false as default, are on; the setting is read only when the flag is
                // on.
                var suspendAutoLaunch = !await agentSettingBusiness.IsServerFeatureEnabledAsync("WindowsCustomOnboardingFeatureFlag").ConfigureAwait(false);
                if(!suspendAutoLaunch)
                {
                    suspendAutoLaunch = !await agentSettingBusiness.GetSettingAsync("IsCustomOnboardingExperienceEnabled", false).ConfigureAwait(false);
                }
                logger.LogInformation("{suspendAutoLaunch}", suspendAutoLaunch);
                if (suspendAutoLaunch)
                {
                    var currentUserSid = await helper.GetCurrentUserSidAsync().ConfigureAwait(false) ?? string.Empty;
                    logger.LogDebug("current user sid: {userSid}", currentUserSid);

                    if (!string.IsNullOrEmpty(currentUserSid))
                    {
                        // The key joins the flag name and the SID the same way TryLaunchHubAsync
                        // does, so writing true here makes that method return false for this user.
                        var dataName = "PeoAlreadyViewed".GetConcatenateCompositeKey(currentUserSid);
                        await communicationHandler.SetDataAsync("HubConfigurations", dataName, true).ConfigureAwait(false);
                        logger.LogInformation("Setting {dataName} to true to suspend launch hub.", dataName);
                    }
                    else
                    {
                        logger.LogDebug("Skipping setting peoViewed flag as current user sid is empty.");
                    }
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to suspend autolaunch of Hub");
            }
        }

        /// <summary>
        /// Returns true only when a full-screen launch was issued; false tells LaunchHubAsync to
        /// consider the silent path.
        /// </summary>
        private async Task<bool> TryLaunchHubAsync(bool isReassignmentCompleted)
        {
            // Same two-step gate as in SuspendLaunchHubAsync, with the opposite sense.
            var customOnboarding = await agentSettingBusiness.IsServerFeatureEnabledAsync("WindowsCustomOnboardingFeatureFlag").ConfigureAwait(false);
            if (customOnboarding)
            {
                customOnboarding = await agentSettingBusiness.GetSettingAsync("IsCustomOnboardingExperienceEnabled", false).ConfigureAwait(false);
            }
            logger.LogInformation("{Custom_Onboarding}", customOnboarding);

            string userSid = await helper.GetCurrentUserSidAsync().ConfigureAwait(false) ?? string.Empty;
            logger.LogDebug("current user sid: {userSid}", userSid);
            var dataName = "PeoAlreadyViewed".GetConcatenateCompositeKey(userSid);

            // With custom onboarding off, the viewed flag is stored as true before returning,
            // which also makes any later call with onboarding on skip the launch for this user.
            if (!customOnboarding)
            {
                await communicationHandler.SetDataAsync("HubConfigurations", dataName, true).ConfigureAwait(false);
                logger.LogInformation("Setting  {dataName} to true.", dataName);

                //if custom onboarding is not enabled then skip the hub launch.
                return false;
            }

            // A stored true, written either here or by SuspendLaunchHubAsync, stops the launch.
            var peoViewed = await communicationHandler.GetDataAsync<bool>("HubConfigurations", dataName).ConfigureAwait(false);
            logger.LogInformation("{dataName} value is: {Peo_Already_Viewed}", dataName, peoViewed);

            if (peoViewed)
            {
                //don't launch hub if peo flow is already viewed
                return false;
            }
            
            logger.LogInformation("IsReassignmentCompleted value is: {isReassignmentCompleted}", isReassignmentCompleted);

            // A completed reassignment launches full screen without comparing the current user to
            // the active user.
            if (isReassignmentCompleted)
            {
                logger.LogInformation("Launching Hub for isReassignmentCompleted set to true");
                await initializeUserInterface.LaunchHubUiAsync(new LaunchParameters
                {
                    FullScreen = true
                }).ConfigureAwait(false);
                return true;
            }

            // The current SID must match the active user's SID ignoring case; a null model gives a
            // null SID, Equals returns false, and no launch happens.
            var agentUserModel = await userMapBusiness.GetActiveUserModelAsync().ConfigureAwait(false);
            if (userSid.Equals(agentUserModel?.UserSid, StringComparison.InvariantCultureIgnoreCase))
            {
                logger.LogInformation("Current user sid, is the active user sid so launching hub for Peo.");
                
                await initializeUserInterface.LaunchHubUiAsync(new LaunchParameters
                {
                    FullScreen = true
                }).ConfigureAwait(false);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Opens the Hub UI windowed and with the silent option, unlike the full-screen launches in
        /// TryLaunchHubAsync.
        /// </summary>
        private async Task LaunchHubSilentlyAsync()
        {
            logger.LogInformation("Launching Hub silently");
            await initializeUserInterface.LaunchHubUiAsync(new LaunchParameters
            {
                FullScreen = false,
                Silently = true
            }).ConfigureAwait(false);
        }
    }
}
