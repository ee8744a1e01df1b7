/*
 * Shows toast notifications built from a Toast plus its XML, and reports the current toast count.
 */
using System;
using System.Threading.Tasks;
using System.Xml;
using VELVEREN.Win32.Agent.Entity.Notification;
using VELVEREN.Win32.Utilities;
using EvviNo.Hub.Win32Agent.Common.FuncResult;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Utilities
{
    public interface IToastNotificationHandler
    {
        void Initialize();
        int GetToastCount();

        /// <summary>
        /// The three optional async callbacks run on activation, dismissal or failure; the outcome
        /// of the show call itself comes back as a ResultErrorCode.
        /// </summary>
        ResultErrorCode ShowToastNotification(Toast toast,
            XmlDocument toastXml,
            Func<ToastEventArgs, Task>? onActivatedAsync = null,
            Func<ToastEventArgs, Task>? onDismissedAsync = null,
            Func<ToastEventArgs, Task>? onFailedAsync = null);
    }
}
