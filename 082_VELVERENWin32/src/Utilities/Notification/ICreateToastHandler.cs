using System;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.FuncResult;

// Stands in 082 beside Toast, which it carries.
namespace VELVEREN.Win32.Agent.Entity.Notification
{
    /// <summary>
    /// Shows toasts in the user's session (the user process's toast handler).
    /// </summary>
    public interface ICreateToastHandler
    {
        /// <summary>
        /// Gets or sets a value indicating whether activating the toast opens the Hub instead of acting on the toast.
        /// </summary>
        bool IsGeneralActivation { get; set; }

        /// <summary>
        /// Shows the toast in the action center.
        /// </summary>
        ResultErrorCode CreateActionCenterNotification(Toast toast);

        /// <summary>
        /// Shows the toast and reports the user's answer: the argument of the button clicked, the reason it was dismissed, or that it could not be shown.
        /// </summary>
        void CreateActionCenterNotification(Toast toast, Func<string, Task> onButtonClicked, Func<ToastResult, Task> onDismissed, Func<Task> onFailed);

        /// <summary>
        /// Shows the log collection toast; activating it selects the collected log file.
        /// </summary>
        void CreateLogCollectionNotification(Toast toast, string logFileSelected = "");
    }
}
