/*
 * Wraps Windows toast notifications for the agent. Initialize registers the application identity
 * and icon with ToastManager. ShowToastNotification turns a System.Xml document and a Toast
 * description into a WinRT ToastNotification, applies group and tag, optionally clears earlier
 * toasts, attaches the event handlers, and shows the toast only when the notifier is enabled. The
 * Activated, Dismissed and Failed handlers turn the WinRT event arguments into ToastEventArgs and
 * start the caller's async callback without awaiting it. Failures are logged and returned as
 * ResultErrorCode values or swallowed, not rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Runtime.InteropServices.WindowsRuntime;
using VELVEREN.Win32.Agent.Entity.Notification;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using Windows.UI.Notifications;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.UserProcess.Business.Utilities;
using EvviNo.Hub.Win32Agent.Common;
using System.Threading.Tasks;

namespace JalsaTro
{
    public class ToastNotificationHandler : IToastNotificationHandler
    {
        private readonly IHelper helper;
        private readonly ILogger<ToastNotificationHandler> logger;
        
        public ToastNotificationHandler(IHelper helper, ILogger<ToastNotificationHandler> logger)
        {
            Enforce.NotNull(helper, nameof(helper));
            Enforce.NotNull(logger, nameof(logger));

            this.helper = helper;
            this.logger = logger;
        }

        public void Initialize()
        {
            // The icon is expected under the agent's net462 binary folder, in
            // Resources\hub_logo.png.
            string resourceLocation = Path.Combine(helper.AgentBinaryNet462Path, @"Resources\hub_logo.png");
            ToastManager.Initialize(new ToastActivationHandler()
            {
                ApplicationId = "com.lanvaren.windowsprotectionagent",
                ClassId = Guid.Parse("{f5b13fa4-8472-4f82-8a47-515b879006ba}"),
                DisplayName = "EvviNo Intelligent Hub",
                ExecutablePath = helper.IpcExecutablePath,
                IconPath = resourceLocation
            });
        }

        /// <summary>
        /// ToastNotificationManager.History.GetHistory is supported from build 17134 so for os lesser than build support we skip this step.
        /// </summary>
        /// <returns>
        /// 0 if the history cannot be read and count of toast otherwise
        /// </returns>
        public int GetToastCount()
        {
            try
            {
                // History is read for the fixed application id used in Initialize, not for any
                // Toast.ApplicationId, so toasts shown under other ids are not counted.
                return ToastNotificationManager.History
                                   .GetHistory("com.lanvaren.windowsprotectionagent")
                                   .Count;
            }
            catch (Exception e)
            {
                logger.LogError(e, $"Failed while fetching action center history.");
            }

            return 0;
        }

        /// <summary>
        /// This method will use to show evvino toast to user
        /// </summary>
        /// <param name="toast">toast details</param>
        /// <param name="toastXml">toast content</param>
        /// <param name="onActivatedAsync">Handler for activated action</param>
        /// <param name="onDismissedAsync">Handler for dismissed action</param>
        /// <param name="onFailedAsync">Handler for failed</param>
        public ResultErrorCode ShowToastNotification(
            Toast toast,
            XmlDocument toastXml,
            Func<ToastEventArgs, Task> onActivatedAsync = null,
            Func<ToastEventArgs, Task> onDismissedAsync = null,
            Func<ToastEventArgs, Task> onFailedAsync = null)
        {
            try
            {
                // A null toast fails here, before the null-tolerant Data read below, and is caught
                // at the end as ResultErrorCode.General.
                logger.LogDebug("Attempting to show toast notification tag: {tag}, group: {group}",toast.Tag, toast.Group);
                var data = new Windows.UI.Notifications.NotificationData();
                // A toast without Data gets an empty NotificationData rather than a null one.
                foreach (var item in toast?.Data ?? new Dictionary<string, string>())
                {
                    data.Values.Add(item.Key, item.Value);
                }

                var xml = new Windows.Data.Xml.Dom.XmlDocument();
                // WinRT toasts need their own XmlDocument type, so the content is copied through
                // its OuterXml text. Malformed XML throws here and yields General.
                xml.LoadXml(toastXml.OuterXml);

                var toastNotification = new ToastNotification(xml)
                {
                    Data = data,
                    SuppressPopup = toast.SuppressPopup,
                    ExpirationTime = toast.ExpirationTime,
                };
                

                // A blank or whitespace-only group or tag is left unset on the notification.
                if (!string.IsNullOrWhiteSpace(toast.Group))
                {
                    toastNotification.Group = toast.Group;
                }

                if (!string.IsNullOrWhiteSpace(toast.Tag))
                {
                    toastNotification.Tag = toast.Tag;
                }

                // Clearing runs before Show, so only earlier toasts are removed, never the one
                // being built.
                if (toast.ClearPreviousNotification)
                {
                    ClearPreviousToastNotification(toast);
                }

                // Each lambda captures its callback. A null callback makes the handler only log.
                toastNotification.Activated += (t, o) => Activated(t, o, onActivatedAsync);
                toastNotification.Dismissed += (t, o) => Dismissed(t, o, onDismissedAsync);
                toastNotification.Failed += (t, o) => Failed(t, o, onFailedAsync);

                var notifier = ToastNotificationManager.CreateToastNotifier(toast.ApplicationId);
                // Any setting other than Enabled, for example when notifications are turned off,
                // returns UserSetting and the toast is never shown, even though its handlers are
                // already attached.
                if (notifier.Setting != NotificationSetting.Enabled)
                {
                    logger.LogDebug("Toast notification is disabled. Setting status: {notifier.Setting}", notifier.Setting);
                    return ResultErrorCode.UserSetting;
                }

                notifier.Show(toastNotification);
                return ResultErrorCode.Success;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, $"Failed to show toast notification.");
                return ResultErrorCode.General;
            }
        }

        private void Activated(ToastNotification toast, object args, Func<ToastEventArgs, Task> asyncAction)
        {
            try
            {
                logger.LogDebug("User activated the toast group: {group}, tag: {tag}", toast?.Group, toast?.Tag);
                if (asyncAction != null)
                {
                    var toastArg = args as ToastActivatedEventArgs;
                    // If args is not a ToastActivatedEventArgs, Argument and UserInput stay null.
                    // UserInput values are converted to strings with ToString.
                    asyncAction
                        .Invoke(new ToastEventArgs
                        {
                            Data = toast?.Data?.Values ?? new Dictionary<string, string>(),
                            Argument = toastArg?.Arguments,
                            UserInput = toastArg?.UserInput.ToDictionary(x => x.Key, x => x.Value.ToString())
                        }).Forget();
                }
            }
            catch(Exception e)
            {
                logger.LogError(e, "Failed while handling activated event on toast group: {group}, tag: {tag}", toast?.Group, toast?.Tag);
            }
        }

        private void Dismissed(ToastNotification toast, ToastDismissedEventArgs args, Func<ToastEventArgs, Task> asyncAction)
        {
            try
            {
                logger.LogDebug("User dismissed the toast group: {group}, tag: {tag}, reason: {reason}", toast?.Group, toast?.Tag, args?.Reason);

                if (asyncAction != null)
                {
                    ToastEventArgs toastEventArgs = new ToastEventArgs
                    {
                        Data = toast?.Data?.Values ?? new Dictionary<string, string>(),
                    };
                    // Add throws if the data already holds this key. The exception is caught and
                    // logged, and the callback is not run. A null args adds a null value.
                    toastEventArgs.Data.Add("ToastDismissalReason", args?.Reason.ToString());
                    asyncAction.Invoke(toastEventArgs).Forget();
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed while handling dismissed event on toast group: {group}, tag: {tag}", toast?.Group, toast?.Tag);
            }
        }

        private void Failed(ToastNotification toast, ToastFailedEventArgs args, Func<ToastEventArgs, Task> asyncAction)
        {
            try
            {
                logger.LogDebug("Failed to show the toast group: {group}, tag: {tag}, errorCode : {code}",
                    toast?.Group, toast?.Tag, args?.ErrorCode);
                if (asyncAction != null)
                {
                    ToastEventArgs toastEventArgs = new ToastEventArgs
                    {
                        Data = toast?.Data?.Values ?? new Dictionary<string, string>()
                    };
                    // Same rule as in Dismissed, with the error code stored under the "ErrorCode"
                    // key.
                    toastEventArgs.Data.Add("ErrorCode", args?.ErrorCode.ToString());
                    asyncAction.Invoke(toastEventArgs).Forget();
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed while handling failure event on toast group: {group}, tag: {tag}", toast?.Group, toast?.Tag);
            }
        }

        /// <summary>
        /// With a non-empty group, only that group is removed for the application id. Otherwise the
        /// whole history for that id is cleared. Errors are logged and not rethrown, so showing the
        /// toast continues.
        /// </summary>
        private void ClearPreviousToastNotification(Toast toast)
        {
            try
            {
                if (!string.IsNullOrEmpty(toast.Group))
                {
                    ToastNotificationManager.History.RemoveGroup(toast.Group, toast.ApplicationId);
                }
                else
                {
                    ToastNotificationManager.History.Clear(toast.ApplicationId);
                }
            }
            catch (Exception ex)
            {
                logger.LogError("{Exception}", ex);
            }
        }
    }
}
