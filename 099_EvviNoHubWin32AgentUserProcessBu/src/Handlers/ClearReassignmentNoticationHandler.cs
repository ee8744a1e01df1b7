/*
 * Clears every toast notification in the Windows notification history for one app identifier when
 * the matching IPC request arrives.
 */
namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers
{
    using VELVEREN.Win32.Agent.Entity.Ipc;
    using Microsoft.Extensions.Logging;
    using System;
    using Windows.UI.Notifications;

    public class ClearReassignmentNoticationHandler : IIpcHandler
    {
        private readonly ILogger<ClearReassignmentNoticationHandler> logger;

        public ClearReassignmentNoticationHandler(ILogger<ClearReassignmentNoticationHandler> logger)
        {
            this.logger = logger;
        }

        public IpcResponse ProcessRequest(IpcEntity ipcEntity)
        {
            try
            {
                // Removes all of that app's toasts from the notification history, not only
                // reassignment notices.
                ToastNotificationManager.History.Clear("com.lanvaren.windowsprotectionagent");
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
            }

            // The response is the same empty string whether or not clearing succeeded.
            return new IpcResponse { Response = string.Empty };
        }
    }
}
