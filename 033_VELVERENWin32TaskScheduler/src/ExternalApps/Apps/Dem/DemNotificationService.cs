using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.Notification;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace VELVEREN.Win32.TaskScheduler.ExternalApps.Apps.Dem
{
    /// <summary>
    /// Provides services for sending notifications related to DEM installation.
    /// </summary>
    public class DemNotificationService : IDemNotificationService
    {
        /// <summary>
        /// IPC helper used to relay notifications to the UI host.
        /// </summary>
        private readonly IIpcHelper ipcHelper;

        /// <summary>
        /// Helper that provides environment information (e.g., active user language).
        /// </summary>
        private readonly IHelper helper;

        /// <summary>
        /// Logger instance for this service.
        /// </summary>
        private readonly ILogger<DemNotificationService> logger;

        /// <summary>
        /// Initializes a new instance of <see cref="DemNotificationService"/>.
        /// </summary>
        /// <param name="ipcHelper">Service for cross-process notification delivery.</param>
        /// <param name="helper">General helper for environment and process interaction.</param>
        /// <param name="logger">Logger instance for diagnostics.</param>
        public DemNotificationService(
            IIpcHelper ipcHelper,
            IHelper helper,
            ILogger<DemNotificationService> logger)
        {
            this.ipcHelper = ipcHelper;
            this.helper = helper;
            this.logger = logger;
        }

        /// <summary>
        /// Displays a toast notification indicating that DEM installation has completed
        /// and prompts the user to restart to validate the installation.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        public async Task ShowRebootToastAsync()
        {
            try
            {
                var languageCode = await helper.GetCurrentUserLanguageAsync().ConfigureAwait(false);
                if (string.IsNullOrWhiteSpace(languageCode))
                {
                    // Fallback to current thread culture
                    languageCode = Thread.CurrentThread.CurrentUICulture.Name;
                    this.logger.LogWarning("Could not determine live user language; falling back to current thread culture: {LanguageCode}", languageCode);
                }

                try
                {
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(languageCode);
                }
                catch (CultureNotFoundException cnfe)
                {
                    this.logger.LogWarning(cnfe, "Invalid language code: {LanguageCode}", languageCode);
                }

                var resource = new VELVEREN.Win32.ProjectResources.GlobalizationResource();
                var message = resource.GetString("DemInstallationNotification");

                var ipcEntity = new IpcEntity
                {
                    IpcTypes = IpcTypes.SHOW_NOTIFICATION | IpcTypes.FORCE_TOAST_RESTART,
                    RequestObject = new Toast
                    {
                        Header = resource.GetString("lblAgentTitle"),
                        IsPersistenceRequired = false,
                        ApplicationId = "com.example.windowsprotectionagent",
                        ClearPreviousNotification = true,
                        Text = message,
                        ToolTipIcon = "1",
                        Group = "DemToastGroup"
                    }
                };

                this.logger.LogDebug("Sending DEM Installation toast: {Message}", message);
                await ipcHelper.DelegateToIpcAsync(ipcEntity).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to show DEM Installation toast.");
            }
        }
    }
}
