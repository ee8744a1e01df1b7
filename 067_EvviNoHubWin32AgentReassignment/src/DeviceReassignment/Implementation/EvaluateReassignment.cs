using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;

using Core.Business;
using Core.Model;

using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.NetworkHelper;
using VELVEREN.Win32.Agent.Entity.Notification;
using VELVEREN.Win32.Agent.Entity.Reassignment;
using Core.Provider;


namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation
{
    using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
    using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;

    /// <summary>
    /// Evaluates whether a device reassignment is required based on various conditions including registry policy,
    /// active user status, exclusions, and multiple user session toast messaging.
    /// </summary>
    internal class EvaluateReassignment : IEvaluateReassignment
    {
        /// <summary>
        /// Account name excluded from reassignment when no exclusion list is configured.
        /// </summary>
        private const string AccountNameToBeExcluded = "WsiAccount";

        /// <summary>
        /// Staging mode value for single unknown user staging.
        /// </summary>
        private const int SingleUnknownUserStagingMode = 2;

        /// <summary>
        /// Business interface responsible for UserMap related operations.
        /// </summary>
        private readonly IUserMapBusiness userMapBusiness;

        /// <summary>
        /// Device reassignment utility interface for fetching admin config.
        /// </summary>
        private readonly IDeviceReassignmentUtility deviceReassignmentUtility;

        /// <summary>
        /// Agent setting business interface for reading and updating agent settings.
        /// </summary>
        private readonly IAgentSettingBusiness agentSettingBusiness;

        /// <summary>
        /// Interface for getting helper method to check multiple active user sessions on windows one device.
        /// </summary>
        private readonly IHelper helper;

        /// <summary>
        /// Helper interface for getting domain account details.
        /// </summary>
        private readonly IDomainAccountHelper domainAccountHelper;

        /// <summary>
        /// Helper interface for working with communication with Ipc processes.
        /// </summary>
        private readonly IIpcHelper ipcHelper;

        /// <summary>
        /// Logger instance for logging messages.
        /// </summary>
        private readonly ILogger<EvaluateReassignment> logger;

        /// <summary>
        /// Interface for getting AgentSettingsHandler instance.
        /// </summary>
        private readonly IAgentSettingsHandler agentSettingsHandler;

        /// <summary>
        /// Interface for accessing device information from registry.
        /// </summary>
        private readonly IRegistryManager registryManager;

        /// <summary>
        /// Network helper interface to check is internet connectivity is available or not.
        /// </summary>
        private readonly INetworkHelper networkHelper;

        /// <summary>
        /// Initializes a new instance of the <see cref="EvaluateReassignment"/> class.
        /// </summary>
        /// <param name="userMapBusiness">The UserMapBusiness instance.</param>
        /// <param name="deviceReassignmentUtility">The DeviceReassignmentUtility instance.</param>
        /// <param name="agentSettingBusiness">The AgentSettingBusiness instance.</param>
        /// <param name="helper">The instance of <see cref="IHelper"/> to check multiple user session active or not on windows one device.</param>
        /// <param name="ipcHelper">The Helper instance for Ipc communication.</param>
        /// <param name="logger">Logger instance for logging messages.</param>
        /// <param name="domainAccountHelper">instance of <see cref="IDomainAccountHelper"/> for getting domain account details.</param>
        /// <param name="agentSettingsHandler">The AgentSettingsHandler instance.</param>
        /// <param name="registryManager">The Registry Manager instance.</param>
        /// <param name="networkHelper">The network helper instance.</param>
        public EvaluateReassignment(IUserMapBusiness userMapBusiness, IDeviceReassignmentUtility deviceReassignmentUtility,
            IAgentSettingBusiness agentSettingBusiness, IHelper helper, IIpcHelper ipcHelper,
            ILogger<EvaluateReassignment> logger, IDomainAccountHelper domainAccountHelper,
            IAgentSettingsHandler agentSettingsHandler, IRegistryManager registryManager,
            INetworkHelper networkHelper)
        {
            this.userMapBusiness = userMapBusiness;
            this.deviceReassignmentUtility = deviceReassignmentUtility;
            this.agentSettingBusiness = agentSettingBusiness;
            this.helper = helper;
            this.ipcHelper = ipcHelper;
            this.logger = logger;
            this.domainAccountHelper = domainAccountHelper;
            this.agentSettingsHandler = agentSettingsHandler;
            this.registryManager = registryManager;
            this.networkHelper = networkHelper;
        }

        /// <summary>
        /// Asynchronously determines whether a device reassignment is required based on various conditions.
        /// </summary>
        /// <param name="userSid">UserSid of logged in session</param>
        /// <param name="currentUserAccountName">Account name for current session</param>
        /// <param name="trigger">Trigger used to evaluate device reassignment</param>
        /// <returns>True if reassignment is required, false otherwise.</returns>
        public async Task<bool> ReassignmentRequiredAsync(string userSid, string currentUserAccountName, Trigger trigger)
        {
            bool isEnrollmentWithHubOnly = default;
            logger.LogDebug("Checking if reassignment is needed");
            try
            {
                if (string.IsNullOrWhiteSpace(userSid))
                {
                    logger.LogError("Invalid User Sid, so cannot continue with reassignment.");
                    return false;
                }

                if (string.IsNullOrWhiteSpace(currentUserAccountName))
                {
                    logger.LogError("Invalid User account name, so cannot continue with reassignment.");
                    return false;
                }

                if (!await MultiUserEnabledAsync().ConfigureAwait(false))
                {
                    logger.LogDebug("Multi user feature is disabled");
                    return false;
                }

                logger.LogDebug("Multi User feature is enabled. Now checking if device reassignment is needed");

                logger.LogDebug("Checking if device reassignment is needed for user sid {UserSid}, user account name {CurrentUserAccountName}",
                    userSid, currentUserAccountName);

                if (await CheckIfCurrentUserAccountIsExcludedAsync(currentUserAccountName).ConfigureAwait(false))
                {
                    logger.LogError("Reassignment skipped because the current user account {Account} is either temporary, local, or on the exclusion list.",
                        currentUserAccountName);
                    return false;
                }

                if (await CheckIfReassignmentPausedAsync().ConfigureAwait(false))
                {
                    return false;
                }

                if (trigger == Trigger.HubUiLaunched && domainAccountHelper.IsDeviceDomainJoined())
                {
                    logger.LogInformation("Skipping the reassignment as HubUi is launched while device is domain join.");
                    return false;
                }

                var activeUser = await userMapBusiness.GetActiveUserModelAsync().ConfigureAwait(false);

                if (!userSid.Equals(activeUser?.UserSid, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (await CreateMultipleActiveUserSessionToastAsync().ConfigureAwait(false))
                    {
                        logger.LogInformation("Device reassignment failed due to multiple active user sessions on device");
                        return false;
                    }
                }

                if (activeUser == null || string.IsNullOrWhiteSpace(activeUser.UserSid))
                {
                    var hubOnlyModeSettingValue =  await agentSettingBusiness.GetSettingsAsync("HubOnlyEnrollmentWithoutUserSession").ConfigureAwait(false);

                    if (activeUser != null && hubOnlyModeSettingValue != null && bool.TryParse(hubOnlyModeSettingValue.Value, out isEnrollmentWithHubOnly) && isEnrollmentWithHubOnly)
                    {
                        logger.LogInformation("Detected hub only enrollment occurred without user session available, updating the user mapping with the current user sid.");
                        activeUser.UserSid = userSid;
                        await userMapBusiness.SaveUserMappingAsync(activeUser).ConfigureAwait(false);
                        await agentSettingBusiness.DeleteAgentSettingAsync("HubOnlyEnrollmentWithoutUserSession").ConfigureAwait(false);
                    }

                    else
                    {
                        logger.LogError("No active user is found or active user SID is null or empty, continue with reassignment to recover the device from this state.");
                        return true;
                    }
                }

                if (ShouldAllowDeviceReassignment(userSid, activeUser))
                {
                    return true;
                }

                if (await CheckIfDeviceIsInStagingModeAsync().ConfigureAwait(false))
                {
                    logger.LogInformation("Device is in staging user mode, proceeding with reassignment attempt.");
                    return true;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to check if reassignment is needed");
            }

            return false;
        }

        /// <summary>
        /// Checks if device reassignment is paused.
        /// </summary>
        public async Task<bool> CheckIfReassignmentPausedAsync()
        {
            if (networkHelper.IsInternetConnectivityAvailable())
            {
                var result = await agentSettingsHandler.FetchAndSaveSharedDeviceSettingsAsync().ConfigureAwait(false);

                if (!result)
                {
                    logger.LogWarning("Failed to retrieve shared device settings. Using last saved settings");
                }
            }
            else
            {
                logger.LogWarning($"No internet – Skipping re-assignment.");
                return true;
            }

            var isReassignmentPaused = await agentSettingBusiness.TryGetBoolSettingAsync("IsDeviceReassignmentPaused").ConfigureAwait(false) ?? default;
            logger.LogInformation("Device Reassignment {Status}.", isReassignmentPaused ? "Paused, cannot continue with reassignment" : "is not paused");
            return isReassignmentPaused;
        }

        /// <summary>
        /// Checks if the device has admin configured multi user support.
        /// </summary>
        public Task<bool> MultiUserEnabledAsync()
        {
            return deviceReassignmentUtility.MultiUserEnabledAsync();
        }


        /// <summary>
        /// Gets instance of <see cref="ReassignmentFeatureFlagsContext"/> included with required feature flags.
        /// </summary>
        /// <returns>
        /// Instance of <see cref="ReassignmentFeatureFlagsContext"/> if got the instance without any error or else, return null.
        /// </returns>
        public Task<ReassignmentFeatureFlagsContext> GetReassignmentFeatureFlagsContextAsync()
        {
            return deviceReassignmentUtility.GetReassignmentFeatureFlagsContextAsync();
        }

        /// <summary>
        /// Determines whether the given account name is in the exclusion list.
        /// </summary>
        /// <param name="accountName">The account name to check, possibly domain-qualified.</param>
        /// <param name="excludeAccounts">A collection of account names that should be excluded.</param>
        /// <returns>
        /// True if the account name matches any entry in the exclusion list (case-insensitive); otherwise false.
        /// </returns>
        private static bool IsExcludedAccount(string accountName, IEnumerable<string> excludeAccounts)
        {
            // Handle both "Domain\\User" and "User" formats
            var accountParts = accountName.Split('\\');
            string actualAccountName = accountParts.Length > 1 ? accountParts[1] : accountParts[0];

            return excludeAccounts.Any(acc => actualAccountName.Equals(acc, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Checks is there is multiple user active user sessions on device and creates toast notification if multiple active sessions are found.
        /// </summary>
        private async Task<bool> CreateMultipleActiveUserSessionToastAsync()
        {

            if (helper.IsMultipleUserSessionActive)
            {
                logger.LogInformation("Multiple active user sessions on device");
                try
                {
                    var globalizationResource = new VELVEREN.Win32.ProjectResources.GlobalizationResource();
                    await ipcHelper.DelegateToIpcAsync(new IpcEntity
                    {
                        IpcTypes = IpcTypes.Toast,
                        RequestObject = new Toast
                        {
                            Header = globalizationResource.GetString("MultipleUserSessionActiveToastMessage"),
                            IsPersistenceRequired = false,
                            ApplicationId = "com.lanvaren.windowsprotectionagent",
                            ClearPreviousNotification = true,
                            Group = "DrNotif"
                        }
                    }).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Failed to delegate actions to IPC while executing multiple user session active toast message.");
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Determines whether the device reassignment should be allowed based on the active user's SID.
        /// </summary>
        /// <param name="userSid">The current user's SID.</param>
        /// <param name="activeUser">The active user model obtained from the user map business.</param>
        /// <returns>True if reassignment should be allowed; otherwise, false.</returns>
        private bool ShouldAllowDeviceReassignment(string userSid, UserMapModel activeUser)
        {
            try
            {
                // Open the base registry key
                using (var hKey = registryManager.OpenBaseKey())
                {
                    // Open the subkey or create it if it doesn't exist
                    using (var subKey = registryManager.OpenSubKey(hKey, "SOFTWARE\\LANVAREN\\DeviceReassignment", true)
                                        ?? registryManager.CreateSubKey(hKey, "SOFTWARE\\LANVAREN\\DeviceReassignment"))
                    {
                        // Get the value associated with "DeviceReassignmentState"
                        var deviceReassignmentStateValue = registryManager.GetValue(subKey, "DeviceReassignmentState") as string;

                        if (string.IsNullOrWhiteSpace(deviceReassignmentStateValue))
                        {
                            logger.LogDebug("no value found for device reassignment state in registry. Continue...");
                        }

                        else if (deviceReassignmentStateValue.Equals("ForceDeviceReassignment"))
                        {
                            logger.LogDebug("Device reassignment is forced, hence going for device reassignment attempt");
                            return true;
                        }
                    }
                }
            }

            //For any other exception, just continue with regular reassignment workflow
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to check DeviceReassignmentState value from registry. Continue...");
            }

            if (!userSid.Equals(activeUser?.UserSid, StringComparison.InvariantCultureIgnoreCase))
            {
                logger.LogDebug("Active user and logged in user SID are different, proceeding with device reassignment");
                return true;
            }

            logger.LogDebug("Active user and logged in user SID are same.");
            return false;
        }

        /// <summary>
        /// Checks if the device is in staging mode and if device checkout is allowed to logged in user.
        /// </summary>
        private async Task<bool> CheckIfDeviceIsInStagingModeAsync()
        {
            var allowCheckoutToLoggedInUser = await agentSettingBusiness.TryGetBoolSettingAsync("AllowCheckoutToLoggedInUser").ConfigureAwait(false) ?? default;
            logger.LogInformation($"AllowCheckoutToLoggedinUser silent enrollment parameter value is {allowCheckoutToLoggedInUser}");
            if (allowCheckoutToLoggedInUser)
            {
                var stagingModeSettingValue = await agentSettingBusiness.GetSettingsAsync("StagingMode").ConfigureAwait(false);
                if (stagingModeSettingValue == null || string.IsNullOrWhiteSpace(stagingModeSettingValue.Value))
                {
                    logger.LogError("AllowCheckoutToLoggedinUser  silent enrollment parameter value is is set to true but unable to get staging mode setting or it's value. unable to proceed with reassignment attempt.");
                    return false;
                }

                if (!int.TryParse(stagingModeSettingValue.Value, out var parsedStagingModeValue) ||
                    parsedStagingModeValue != SingleUnknownUserStagingMode)
                {
                    logger.LogWarning($"Enrollment staging mode is not SingleUnknownUserStaging. Current deviceReassignmentStateValue is {{stagingModeSettingValue}}. Unable to proceed with reassignment attempt", stagingModeSettingValue.Value);
                    return false;
                }
                // staging mode is eligible for reassignment
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks if the current logged-in account matches any excluded account name.
        /// </summary>
        /// <param name="currentUserAccountName">The current session user account name.</param>
        /// <returns>True if the current account is excluded; otherwise, false.</returns>
        private async Task<bool> CheckIfCurrentUserAccountIsExcludedAsync(string currentUserAccountName)
        {
            var accountsToBeExcluded = await agentSettingBusiness.GetSettingsAsync("ExcludeTempAccountFromCheckout").ConfigureAwait(false);
            var excludedAccountList = accountsToBeExcluded == null
                ? new List<string> { AccountNameToBeExcluded }
                : (accountsToBeExcluded.Value ?? string.Empty)
                    .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(x => x.Trim())
                    .Where(x => !string.IsNullOrEmpty(x))
                    .Distinct()
                    .ToList();

            return IsExcludedAccount(currentUserAccountName, excludedAccountList);
        }
    }
}
