/*
 * Sends a single IPC message to the user agent after a fresh reassignment, which sets the user
 * name in notifications and shows a toast. The step is skipped with success when the reassignment
 * already happened. Any failure is logged and reported as false.
 */
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.Notification;
using VELVEREN.Win32.ProjectResources;
using VELVEREN.Win32.Utilities;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity.Api;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.PostActions
{
    internal class IpcDelegatedActions : IPostReassignmentAction
    {
        private readonly IIpcHelper ipcHelper;
        private readonly ILogger<IpcDelegatedActions> logger;

        public IpcDelegatedActions(IIpcHelper ipcHelper, ILogger<IpcDelegatedActions> logger)
        {
            // Each dependency is checked with Enforce.NotNull before it is stored.
            Enforce.NotNull(ipcHelper, nameof(ipcHelper));
            Enforce.NotNull(logger, nameof(logger));

            this.ipcHelper = ipcHelper;
            this.logger = logger;
        }

        public async Task<bool> RunAsync(ReassignmentContext context, DeviceCheckoutResponse checkoutResponse, bool alreadyReassigned, CancellationToken token)
        {
            // This check comes before the try and the cancellation check, so an already-reassigned
            // run returns true even when cancellation was requested.
            if (alreadyReassigned)
            {
                // if ipc and toast are already triggered in validation then skip this
                return true;
            }

            try
            {
                token.ThrowIfCancellationRequested();

                // send user details to user-agent which will show user name in notification
                var globalizationResource = new GlobalizationResource();
                // The two IpcTypes values are combined with a bitwise OR, so one message asks for
                // both the notification user-name update and the toast.
                var ipcMessage = new IpcEntity
                {
                    IpcTypes = IpcTypes.SetUsernameInNotification | IpcTypes.Toast,
                    RequestObject = new Toast
                    {
                        Header = string.Format(globalizationResource.GetString("UserSwitchToastMessage"), checkoutResponse.FirstName, checkoutResponse.LastName),
                        IsPersistenceRequired = false,
                        ApplicationId = "com.lanvaren.windowsprotectionagent",
                        ClearPreviousNotification = true,
                        Group = "DrNotif"
                    }
                };

                await ipcHelper.DelegateToIpcAsync(ipcMessage).ConfigureAwait(false);

                return true;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to delegate actions to IPC after reassignment");
                return false;
            }
        }
    }
}
