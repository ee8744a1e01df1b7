/*
 * Installs, checks and launches the Hub UI by sending IPC requests to the UI side and hub messages
 * to the UI itself. Install goes through the UI side in the user context first, then falls back to
 * a retried PowerShell install that a static semaphore serialises. Readiness is tracked in the
 * shared HubUiReadyEvent from the injected IUiContext: a successful ping sets it and a failed one
 * resets it. Launch skips everything in mock or headless mode, otherwise builds a query-style
 * argument string that starts with the tenant URL.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Agent.Entity.DeviceSensors;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Unified.Helper;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Hub;
using VELVEREN.Win32.Utilities.Powershell;
using VELVEREN.Win32.Utilities.UserInterface;
using EvviNo.Hub.Common;
using Core.Business;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace EvviNo.Hub.Win32Agent.Business.UserInterface
{
    /// <summary>
    /// Implements IUiContext only by forwarding HubUiReadyEvent to the injected context, so
    /// readiness set here is seen by every holder of that context.
    /// </summary>
    public class UiInitializationHandler : IInitializeUserInterface, IUiContext
    {
        /// <summary>
        /// Static with a count of one, so admin installs run one at a time across all instances in
        /// the process; a caller that waited then finds the install already current and returns
        /// true.
        /// </summary>
        private static readonly SemaphoreSlim semaphore = new SemaphoreSlim(1, 1);
        private readonly IUiContext uiContext;
        private readonly IIpcHelper ipcHelper;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IProvideHubServiceTenantInfo hubTenantInfo;
        private readonly IFeatureHelper featureHelper;
        private readonly IHandleCommunication handleCommunication;
        private readonly IPowershellExecutionHelper powershellExecutionHelper;
        private readonly IHelper helper;
        private readonly IProcessCancellationProvider cancellationProvider;

        private readonly ILogger<UiInitializationHandler> logger;
        private readonly IUnifiedHelper unifiedHelper;
        /// <summary>
        /// Only the first WaitHubAppReadyAsync call on this instance gets the extra up-to-5-second
        /// wait on the ready event before the forced ping.
        /// </summary>
        private bool firstTime = true;

        public UiInitializationHandler(IUiContext uiContext, IIpcHelper ipcHelper,
            IAgentSettingBusiness agentSettingBusiness,
            IProvideHubServiceTenantInfo hubTenantInfo,
            IFeatureHelper featureHelper, IHandleCommunication handleCommunication,
            IPowershellExecutionHelper powershellExecutionHelper,
            IHelper helper,
            IProcessCancellationProvider cancellationProvider,
            ILogger<UiInitializationHandler> logger,
            IUnifiedHelper unifiedHelper)
        {
            this.uiContext = uiContext;
            this.ipcHelper = ipcHelper;
            this.agentSettingBusiness = agentSettingBusiness;
            this.hubTenantInfo = hubTenantInfo;
            this.featureHelper = featureHelper;
            this.handleCommunication = handleCommunication;
            this.powershellExecutionHelper = powershellExecutionHelper;
            this.helper = helper;
            this.cancellationProvider = cancellationProvider;
            this.logger = logger;
            this.unifiedHelper = unifiedHelper;
        }

        public ManualResetEvent HubUiReadyEvent => uiContext.HubUiReadyEvent;

        /// <summary>
        /// Returns without launching in mock or headless mode; otherwise throws
        /// InvalidOperationException when the IPC reply is missing, unparsable to a result or
        /// reports Error.
        /// </summary>
        public async Task LaunchHubUiAsync(LaunchParameters launchParameters)
        {
            logger.LogInformation("Attempting to Launch Hub.UI");
            if (await IsMockUiLaunchEnabledAsync().ConfigureAwait(false))
            {
                logger.LogInformation("Using Mock for UI interaction.");
                return;
            }

            if (featureHelper.GetFeatureKeyValue("HeadlessUi", false))
            {
                logger.LogInformation("Headless UI mode is enabled. Preventing UI launch.");
                return;
            }

            // Forces a ping so the ready event reflects the live UI; the outcome is only logged
            // and does not stop the launch.
            var isUiReady = await IsHubAppReadyAsync(true).ConfigureAwait(false);
            logger.LogInformation("Hub.UI ready before launch: {uiReady}", isUiReady);

            var tenantUrl = await hubTenantInfo.GetTenantUrlFromDBAsync().ConfigureAwait(false);
            var tenantUrlArgument = $"TenantUrl={tenantUrl}";
            var launchArguments = await GetLaunchArgumentsAsync(launchParameters, tenantUrlArgument).ConfigureAwait(false);

            // The arguments get a leading '?', so a plain launch sends "?TenantUrl=X" where X is
            // the stored tenant URL.
            var response = await ipcHelper.DelegateToIpcAsync(new IpcEntity
            {
                IpcTypes = IpcTypes.AgentUI,
                RequestObject = new IpcLaunchProcessAndMonitorOutputObject
                {
                    OperationType = OperationType.LaunchProcessAndMonitorOutput,
                    Arguments = $"?{launchArguments}"
                }
            }).ConfigureAwait(false);

            if (response?.Response != null)
            {
                // The reply object is turned back to text with ToString and parsed as JSON into an
                // ExecutionResult.
                var result = JsonConvert.DeserializeObject<ExecutionResult>(response.Response.ToString());
                if (result == null || result.ExecutionStatus == ExecutionStatus.Error)
                {
                    throw new InvalidOperationException($"Failed to launch Hub.UI {result?.Logs}");
                }
                else
                {
                    logger.LogInformation("Hub.UI process Launched");
                }
            }
            else
            {
                throw new InvalidOperationException("Failed to launch Hub.UI");
            }
        }

        /// <summary>
        /// Check if the Hub Ui is available On Device and Install if missing.
        /// </summary>
        public async Task<bool> InstallHubUiAsync()
        {
            logger.LogInformation("Checking Hub Ui Install Status");
            // first attempt to install HubUi with the standard user context
            var isHubUiInstalled = await InstallHubUiWithUserContext().ConfigureAwait(false);
            // then attempt to install HubUi within Admin Context if user context fails
            if (!isHubUiInstalled)
            {
                // Runs the admin fallback with three attempts only when the user-context install
                // did not report success.
                isHubUiInstalled = await InstallHubUiWithAdminPrivilegesAsync(3).ConfigureAwait(false);
            }
            return isHubUiInstalled;
        }

        public async Task<bool> InstallHubUiWithAdminPrivilegesAsync(int numberOfRetries = 3)
        {
            // Returns before entering try, so the finally block never releases a semaphore count
            // this call did not take.
            if (!helper.IsLoggedOn())
            {
                logger.LogInformation("No Active User session, Skipping Hub Ui Installation");
                return false;
            }
            logger.LogInformation("Attempting to Install Hub Ui with Admin context");
            try
            {
                await semaphore.WaitAsync();

                // Rechecked after taking the semaphore so a second caller does not reinstall what
                // a concurrent caller just installed.
                if (await IsHubUiInstalledWithLatest().ConfigureAwait(false))
                {
                    return true;
                }

                // Each attempt counts as a success only when PowerShell reports Success and the
                // status check then confirms the latest version; with numberOfRetries zero or
                // negative no attempt runs and the method returns false.
                while (numberOfRetries > 0)
                {
                    logger.LogInformation("Attempting to install hub ui");
                    var installationExe = Path.Combine(helper.AgentBinaryPath, "EvviNo.Hub.Win32Agent.AppXInstaller.exe");
                    var operation = "1";
                    var hubUiPackagePath = Path.Combine(helper.AgentBinaryPath, "Resources\\Hub.UI.Package\\HubUi");
                    var HubWinUiPackagePath=Path.Combine(helper.AgentBinaryPath, "Resources\\Hub.UI.Package\\HubWinUi");

                    // Each path is escaped and wrapped in single quotes so spaces in the agent
                    // path stay inside one argument, and the '&' call operator runs the installer
                    // executable.
                    var installAppxPackageCommand = $"& '{PowershellExecutionHelper.EscapeSingleQuotes(installationExe)}' '{operation}' '{PowershellExecutionHelper.EscapeSingleQuotes(hubUiPackagePath)}' '{PowershellExecutionHelper.EscapeSingleQuotes(HubWinUiPackagePath)}'";
                    var base64EncodedCommand = EncodeTo64(installAppxPackageCommand);
                    var powershellExecutionResult = await powershellExecutionHelper.LaunchPowershellProcessAsync(
                        base64EncodedCommand,
                        150,
                        ExecutionArchitecture.CurrentProcessArchitecture).ConfigureAwait(false);
                    if (powershellExecutionResult.ExecutionStatus.Equals(ExecutionStatus.Success)
                        && await IsHubUiInstalledWithLatest().ConfigureAwait(false))
                    {
                        logger.LogInformation("Hub UI Installation Succeeded");
                        return true;
                    }

                    logger.LogWarning("Hub UI Installation failed. Retrying...");
                    numberOfRetries--;
                }

                logger.LogError("Hub UI Installation failed after all retries.");
            }
            catch (Exception ex)
            {
                // Exceptions end the attempts, are logged, and lead to the false return after the
                // semaphore is released.
                logger.LogError("Failed to Install Hub Ui with Admin Privileges " + ex.Message);
            }
            finally
            {
                semaphore.Release();
            }
            return false;
        }

        /// <summary>
        /// This method collects and formats the launch arguments for starting the Hub.UI.
        /// </summary>
        /// <param name="launchParameters">The parameters for launching the Hub.UI.</param>
        /// <param name="tenantUrlArgument">The tenant URL argument.</param>
        /// <returns>A string containing the combined launch arguments.</returns>
        private async Task<string> GetLaunchArgumentsAsync(LaunchParameters launchParameters, string tenantUrlArgument)
        {
            // Pieces after the tenant argument are joined with '&', giving a query-string layout.
            var launchArguments = new StringBuilder(tenantUrlArgument);

            if (launchParameters?.Silently ?? false)
            {
                launchArguments
                    .Append("&LaunchType=").Append("Silently");
                launchArguments
                    .Append("&mdmHostUrl=").Append("https://" + helper.GetServerName());
                launchArguments
                    .Append("&deviceUdid=").Append(await unifiedHelper.GetDeviceUdidAsync().ConfigureAwait(false));
            }

            // Appended after any Silently pieces, so with both flags set the string holds two
            // LaunchType pairs, Silently first.
            if (launchParameters?.FullScreen ?? false)
            {
                launchArguments
                    .Append("&LaunchType=").Append("FullScreen");
            }
            return launchArguments.ToString();
        }

        private async Task<bool> InstallHubUiWithUserContext()
        {
            logger.LogInformation("Attempting to Install Hub Ui with user context");
            try
            {
                // Asks the UI side to install the UI itself; a missing reply, a null parsed
                // result, a non-Success status or any exception all give false.
                var response = await ipcHelper.DelegateToIpcAsync(new IpcEntity
                {
                    IpcTypes = IpcTypes.AgentUI,
                    RequestObject = new IpcLaunchProcessAndMonitorOutputObject
                    {
                        OperationType = OperationType.InstallAgentUi
                    }
                }).ConfigureAwait(false);

                if (response?.Response == null)
                {
                    logger.LogError("Failed to check Hub UI Install Status.");
                    return false;
                }

                var result = JsonConvert.DeserializeObject<ExecutionResult>(response.Response.ToString());
                if (result != null)
                {
                    if (result.ExecutionStatus == ExecutionStatus.Success)
                    {
                        logger.LogInformation("Hub UI Installed.");
                        return true;
                    }

                    logger.LogError("Failed to Install Hub UI {logs}", result.Logs);
                    return false;
                }
                logger.LogError("Failed to Install Hub UI");
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while trying to install hub ui with user context");
            }
            return false;
        }
        /// <summary>
        /// This method checks whether Hub Ui is installed with the latest version.
        /// </summary>
        /// <returns>
        /// True if hub-ui is installed correctly, False otherwise.
        /// </returns>
        private async Task<bool> IsHubUiInstalledWithLatest()
        {
            logger.LogInformation("Trying to check Hub Ui install status");
            try
            {
                // Sends the status operation over IPC; Success means installed with the latest
                // version, and every other outcome, including a missing reply or an exception,
                // gives false.
                var response = await ipcHelper.DelegateToIpcAsync(new IpcEntity
                {
                    IpcTypes = IpcTypes.AgentUI,
                    RequestObject = new IpcLaunchProcessAndMonitorOutputObject
                    {
                        OperationType = OperationType.InstallAgentUiStatus
                    }
                }).ConfigureAwait(false);

                var result = JsonConvert.DeserializeObject<ExecutionResult>(response?.Response?.ToString());

                if (result != null)
                {
                    if (result.ExecutionStatus == ExecutionStatus.Success)
                    {
                        logger.LogInformation("Hub UI Installed with latest version");
                        return true;
                    }
                    else
                    {
                        logger.LogError("The Hub UI is either not installed or isn't installed with the latest version");
                    }
                }
                else
                {
                    logger.LogError("Failed to get Install Hub UI status");
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to get hub ui Installed status");
            }
            return false;
        }

        /// <summary>
        /// UTF-8 bytes of the text as Base64; for example "ab" becomes bytes 0x61 0x62, which
        /// encode to "YWI=".
        /// </summary>
        private string EncodeTo64(string toEncode)
        {
            var toEncodeAsBytes = Encoding.UTF8.GetBytes(toEncode);
            return Convert.ToBase64String(toEncodeAsBytes);
        }

        /// <summary>
        /// Check if the Hub Ui is ready to process other calls in the hub.
        /// </summary>
        public async Task<bool> IsHubAppReadyAsync(bool forceCheck = false)
        {
            // Without forceCheck the ready event is polled with a zero timeout and its state is
            // returned, with no ping. With forceCheck the event is skipped and the UI is pinged. A
            // successful ping sets the event, and a failed one resets it so later non-forced
            // callers also see not ready.
            var isReady = !forceCheck;

            if (isReady)
            {
                isReady = await uiContext.HubUiReadyEvent.WaitOneAsync(0, CancellationToken.None).ConfigureAwait(false);
            }

            if (isReady)
            {
                return true;
            }

            if (forceCheck)
            {
                if (await PingUiAsync().ConfigureAwait(false))
                {
                    uiContext.HubUiReadyEvent.Set();
                    return true;
                }

                uiContext.HubUiReadyEvent.Reset();
            }
            return false;
        }


        /// <summary>
        /// Returns true as soon as any check finds the UI ready. The timeout is only tested at the
        /// top of each loop pass, so the total wait can exceed it by one 5-second event wait, a
        /// ping and the 500 ms pause. Any exception is logged and gives false.
        /// </summary>
        public async Task<bool> WaitHubAppReadyAsync(TimeSpan timeout, bool forceCheck = false)
        {
            try
            {
                logger.LogInformation("checking for UI Ready");
                var isReady = await IsHubAppReadyAsync(forceCheck).ConfigureAwait(false);
                // The stopwatch starts after the first readiness check, so the timeout does not
                // count that first check.
                var timer = new Stopwatch();
                timer.Start();
                if (!isReady && firstTime)
                {
                    // The wait result is ignored; the wait only gives the UI time, and the forced
                    // ping below decides readiness.
                    await uiContext.HubUiReadyEvent.WaitOneAsync(TimeSpan.FromSeconds(5), cancellationProvider.Cancellation).ConfigureAwait(false);
                }
                firstTime = false;
                if (!isReady)
                {
                    isReady = await IsHubAppReadyAsync(forceCheck: true).ConfigureAwait(false);
                }
                while (!isReady && timer.ElapsedMilliseconds < timeout.TotalMilliseconds)
                {
                    // Logs the seconds remaining: with a 20 s timeout and 5500 ms elapsed it
                    // prints 14.500.
                    logger.LogError("Waiting for Hub UI to be ready. Timeout in: {time:0.000} seconds.", (float)(timeout.TotalMilliseconds - timer.ElapsedMilliseconds) / 1000f);
                    await uiContext.HubUiReadyEvent.WaitOneAsync(TimeSpan.FromSeconds(5), cancellationProvider.Cancellation).ConfigureAwait(false);
                    isReady = await IsHubAppReadyAsync(forceCheck: true).ConfigureAwait(false);
                    if (!isReady)
                    {
                        // The pause runs only after a failed ping, spacing the retries when the
                        // event wait returns at once.
                        await Task.Delay(500).ConfigureAwait(false);
                    }
                }
                if (!isReady)
                {
                    logger.LogError("UI ready wait timed out");
                }
                logger.LogInformation("Hub UI Ready status {isReady}.", isReady);
                return isReady;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed check for UI Ready");
                return false;
            }
        }

        private async Task<bool> PingUiAsync()
        {
            bool isHubAppReady;
            try
            {
                // Publishes a request on the "Evteto.Hub.AppAlive" topic and uses the boolean
                // reply; any exception, such as no reply, counts as not ready.
                isHubAppReady = await handleCommunication.PublishRequestAsync<HubMessage, bool>("Evteto.Hub.AppAlive", new HubMessage()).ConfigureAwait(false);
            }
            catch (Exception)
            {
                isHubAppReady = false;
            }
            return isHubAppReady;
        }

        /// <summary>
        /// A MockUi feature key wins whenever present, even when false. Otherwise the stored
        /// setting decides, and a true setting is copied into the feature key so later calls skip
        /// the settings lookup; a false setting is not cached and is read again each time. Errors
        /// give false.
        /// </summary>
        private async Task<bool> IsMockUiLaunchEnabledAsync()
        {
            try
            {
                if (featureHelper.TryGetFeatureKeyValue("MockUi", out bool featureValue))
                {
                    return featureValue;
                }

                var mockUi = await agentSettingBusiness.GetSettingAsync("silentenrollment.mockui", false).ConfigureAwait(false);
                if (mockUi)
                {
                    featureHelper.SetFeatureKeyValue("MockUi", true);
                    return true;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to get mock UI Answer");
            }
            return false;
        }
    }
}
