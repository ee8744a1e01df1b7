/*
 * Serves Hub UI requests in the user process. The IPC payload is deserialized into a
 * launch-and-monitor object, and its operation type selects launching, installing with or without
 * admin privileges, checking for the latest version, or reading the installed version. Launching
 * escalates step by step: a quick registration check and launch, then installing and waiting
 * longer for registration, then the legacy WinUI launcher. Install paths initialize UI settings
 * only after success. Most results are ExecutionResult statuses, the version query returns a
 * Version, and any exception becomes a Failure carrying the exception text.
 */
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Hub;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.AppXBusiness.HubUI;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers.Hub
{
    public class HubUiInstallHandler : IHubUiInstallHandler
    {
        /// <summary>
        /// Waits passed to the registration check and launch calls: the shortest for the first
        /// check, a medium one for the first launch, and the longest for checking and launching
        /// after an install.
        /// </summary>
        private const int HubUiAppRegistrationCheckWaitTime = 1;
        private const int HubUiAppRegistrationLaunchWaitTime = 10;
        private const int HubUiAppRegistrationInstallWaitTime = 120;

        private readonly IManageHubUiUwpApp hubUiAppManager;
        private readonly IHelper helper;
        private readonly ILogger<HubUiInstallHandler> logger;
        private readonly IUwpUtils uwpUtils;
        private readonly ILegacyHubWinUiLaunch legacyHubWinUiLaunch;

        public HubUiInstallHandler(
            IManageHubUiUwpApp hubUiAppManager,
            IHelper helper,
            IUwpUtils uwpUtils,
            ILegacyHubWinUiLaunch legacyHubWinUiLaunch,
            ILogger<HubUiInstallHandler> logger)
        {
            this.hubUiAppManager = hubUiAppManager;
            this.helper = helper;
            this.uwpUtils = uwpUtils;
            this.legacyHubWinUiLaunch = legacyHubWinUiLaunch;
            this.logger = logger;
        }

        public async Task<IpcResponse> ProcessRequestAsync(IpcEntity ipcEntity)
        {
            try
            {
                // A null RequestObject throws here and lands in the catch, producing a Failure
                // response.
                var ipcLaunchProcessAndMonitorOutputObject = JsonConvert.DeserializeObject<IpcLaunchProcessAndMonitorOutputObject>(ipcEntity.RequestObject.ToString());
                var packageFullPath = helper.HubUiPackagePath;

                switch (ipcLaunchProcessAndMonitorOutputObject.OperationType)
                {
                    case OperationType.LaunchHubUiApp:
                        {
                            // Because && short-circuits, launch is not attempted when the URI is
                            // not registered within the short wait.
                            var isSuccessful = await hubUiAppManager.IsAppUriRegisteredAsync(HubUiAppRegistrationCheckWaitTime)
                                && await hubUiAppManager.LaunchAsync(ipcLaunchProcessAndMonitorOutputObject.Arguments, HubUiAppRegistrationLaunchWaitTime).ConfigureAwait(false);
                            logger.LogDebug("Initial launch attempt {isSuccessful}", isSuccessful);

                            if (!isSuccessful)
                            {
                                var isAppInstalled = hubUiAppManager.IsAppInstalled(out _);
                                if (!isAppInstalled)
                                {
                                    // Installation happens only when the app is not already
                                    // installed; an installed app that failed to launch goes
                                    // straight to the longer registration wait.
                                    isAppInstalled = await hubUiAppManager.InstallHubUiWithAdminPrivilegesAsync(packageFullPath).ConfigureAwait(false);
                                }

                                if (isAppInstalled)
                                {
                                    var isAppRegistered = await hubUiAppManager.IsAppUriRegisteredAsync(HubUiAppRegistrationInstallWaitTime).ConfigureAwait(false);
                                    if (isAppRegistered)
                                    {
                                        // Settings are initialized after registration is confirmed
                                        // and before the second launch.
                                        InitializeHubUiSettings();

                                        logger.LogDebug("Launching Ui");
                                        isSuccessful = await hubUiAppManager.LaunchAsync(ipcLaunchProcessAndMonitorOutputObject.Arguments, HubUiAppRegistrationInstallWaitTime).ConfigureAwait(false);
                                    }
                                }
                            }

                            // Reached after any earlier failure, whether in install, registration
                            // or launch, so the legacy launcher is the last attempt.
                            if (!isSuccessful)
                            {
                                // Retry the launch through the legacy Hub WinUI
                                isSuccessful = await this.legacyHubWinUiLaunch.TryLaunchLegacyHubAsync(ipcLaunchProcessAndMonitorOutputObject.Arguments);
                            }

                            return new IpcResponse { Response = new ExecutionResult { ExecutionStatus = isSuccessful ? ExecutionStatus.Success : ExecutionStatus.Failure } };
                        }

                    case OperationType.InstallHubUiWithAdminPrivileges:
                        // On failure the settings are left uninitialized and Failure is returned.
                        if (!await hubUiAppManager.InstallHubUiWithAdminPrivilegesAsync(packageFullPath).ConfigureAwait(false))
                        {
                            logger.LogError("Failed to Install Hub UI");
                            return new IpcResponse { Response = new ExecutionResult { ExecutionStatus = ExecutionStatus.Failure } };
                        }

                        InitializeHubUiSettings();
                        return new IpcResponse { Response = new ExecutionResult { ExecutionStatus = ExecutionStatus.Success } };

                    case OperationType.IsHubUiInstalledWithLatestVersion:
                        return new IpcResponse { Response = new ExecutionResult { ExecutionStatus = hubUiAppManager.IsHubUiInstalledWithLatestVersion(packageFullPath) ? ExecutionStatus.Success : ExecutionStatus.Failure } };

                    case OperationType.GetHubUiInstalledVersion:
                        {
                            var isInstalled = hubUiAppManager.IsAppInstalled(out var version);
                            if (!isInstalled)
                            {
                                // Not installed is reported as version 0.0, the value of a default
                                // Version, rather than as null.
                                version = new Version();
                            }

                            logger.LogDebug("Sending Hub ui installed version = {version}", version);
                            return new IpcResponse { Response = version };
                        }

                    case OperationType.Install:
                        if (!await hubUiAppManager.InstallAsync(packageFullPath).ConfigureAwait(false))
                        {
                            logger.LogError("Failed to Install Hub UI");
                            return new IpcResponse { Response = new ExecutionResult { ExecutionStatus = ExecutionStatus.Failure } };
                        }

                        InitializeHubUiSettings();
                        return new IpcResponse { Response = new ExecutionResult { ExecutionStatus = ExecutionStatus.Success } };

                    // Unknown operations fall through to a plain string response rather than an
                    // ExecutionResult, so the response type differs from the other cases.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
                // The full exception text, including the stack trace, goes back to the caller in
                // Logs.
                return new IpcResponse { Response = new ExecutionResult { ExecutionStatus = ExecutionStatus.Failure, Logs = ex.ToString() } };
            }

            return new IpcResponse { Response = "Unknown Request Type" };
        }

        /// <summary>
        /// Initializes the UWP UI settings only when the Hub WinUI is not available; otherwise it
        /// does nothing.
        /// </summary>
        private void InitializeHubUiSettings()
        {
            if (!helper.HubWinUiAvailable)
            {
                uwpUtils.InitializeUiSettings();
            }
        }
    }
}
