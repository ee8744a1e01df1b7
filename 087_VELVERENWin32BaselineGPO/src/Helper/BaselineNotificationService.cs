/*
 * Shows a baseline toast by passing a toast request to the IPC helper, with the header and text
 * taken from localized resources.
 */
using Microsoft.Extensions.Logging;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.Notification;
using VELVEREN.Win32.BaselineGPO.Interface;
using VELVEREN.Win32.ProjectResources;
using VELVEREN.Win32.Utilities;

namespace VELVEREN.Win32.BaselineGPO.Helper
{
    public class BaselineNotificationService : IBaselineNotificationService
    {
        private readonly IIpcHelper ipcHelper;

        private readonly ILogger<BaselineNotificationService> logger;

        public BaselineNotificationService(ILogger<BaselineNotificationService> logger, IIpcHelper ipcHelper)
        {
            this.logger = logger;
            this.ipcHelper = ipcHelper;
        }

        /// <summary>
        /// The resource key picks the message text and defaults to BaselineNotification; the header
        /// always comes from lblAgentTitle.
        /// </summary>
        public async Task ShowBaselineToastAsync(string notificationResourceKey = "BaselineNotification")
        {
            try
            {
                var resourceMessage = new GlobalizationResource();
                // The request asks that the IPC thread not be blocked, groups the toast under
                // Baseline and asks for the previous notification to be cleared.
                var ipcEntity = new IpcEntity
                {
                    IpcTypes = IpcTypes.ToastNotification | IpcTypes.DoNotBlockIpcThread,
                    RequestObject = new Toast
                    {
                        Header = resourceMessage.GetString("lblAgentTitle"),
                        IsPersistenceRequired = false,
                        ApplicationId = "com.lanvaren.windowsprotectionagent",
                        ClearPreviousNotification = true,
                        Text = resourceMessage.GetString(notificationResourceKey),
                        ToolTipIcon = "1",
                        Group = "Baseline"
                    }
                };

                logger.LogDebug("Send the message {BaselineNotification} to toast handler", resourceMessage.GetString(notificationResourceKey));
                await ipcHelper.DelegateToIpcAsync(ipcEntity).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Any failure, including resource lookup, is only logged, so the caller never
                // receives an exception.
                logger.LogError(ex, "Error while showing baseline toast.");
            }
        }
    }
}
