using System;
using System.Collections.Generic;
using VELVEREN.Win32.Utilities.Notification;

// Stands in 082 (not 016) because it carries AppDeferralNotificationInfo, which 082 holds.
namespace VELVEREN.Win32.Agent.Entity.Notification
{
    /// <summary>
    /// Toast notification sent over IPC to the user process, which shows it.
    /// </summary>
    public class Toast
    {
        public string ApplicationId { get; set; }

        public bool ClearPreviousNotification { get; set; }

        public string Group { get; set; }

        public string Tag { get; set; }

        public string Header { get; set; }

        public string Text { get; set; }

        public string Source { get; set; }

        public string ProgressBarText { get; set; }

        public bool IsPersistenceRequired { get; set; }

        public bool SuppressPopup { get; set; }

        public DateTimeOffset? ExpirationTime { get; set; }

        public Dictionary<string, string> Data { get; set; } = new Dictionary<string, string>();

        public RebootNotificationTypeEnum RebootNotificationType { get; set; }

        public AppDeferralNotificationInfo AppDeferralData { get; set; }

        /// <summary>
        /// The toast's buttons (at most three are shown).
        /// </summary>
        public List<ToastButton> Buttons { get; set; }

        public string ToolTipIcon { get; set; }
    }
}
