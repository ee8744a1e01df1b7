using System;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers
{
    public interface IProcessIcon : IDisposable
    {
        void DisplayIcon(bool displayDot);

        /// <summary>
        /// Shows the ballon tip for hub tray notification icon.
        /// </summary>
        /// <param name="notificationTimeOut">Time to show the notification</param>
        /// <param name="tipTitle">The title</param>
        /// <param name="tipText">The text</param>
        /// <param name="toolTipIcon">The icon shown with the tip</param>
        /// <returns>true if success else false</returns>
        bool ShowBalloonTip(string notificationTimeOut, string tipTitle, string tipText, ToolTipIcon toolTipIcon = ToolTipIcon.None);
    }

    public enum ToolTipIcon
    {
        None = 0,
        Info = 1,
        Warning = 2,
        Error = 3,
    }
}
