using System;

namespace VELVEREN.Win32.Utilities.Notification
{
    /// <summary>
    /// Class AppDeferralNotificationInfo.
    /// </summary>
    public sealed class AppDeferralNotificationInfo
    {
        /// <summary>
        /// Gets or sets the OperationId.
        /// </summary>
        public string OperationId { get; set; }

        /// <summary>
        /// Gets or sets the Deadline.
        /// </summary>
        public DateTimeOffset Deadline { get; set; }

        /// <summary>
        /// Gets or sets the RemainingDeferrals.
        /// </summary>
        public uint RemainingDeferrals { get; set; }
    }

    /// <summary>
    /// Class AppDeferralNotificationResponse.
    /// </summary>
    public class AppDeferralNotificationResponse
    {
        /// <summary>
        /// Gets or sets the OperationId.
        /// </summary>
        public string OperationId { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the Response.
        /// </summary>
        public AppDeferralNotificationResponseType Response { get; set; }

        /// <summary>
        /// Gets or sets the InstallScheduleUtc.
        /// </summary>
        public DateTime InstallScheduleUtc { get; set; } = DateTime.MinValue;
    }

    /// <summary>
    /// Class ToastButton.
    /// </summary>
    public class ToastButton
    {
        /// <summary>
        /// Gets or sets the button type.
        /// </summary>
        public ToastButtonType ButtonType { get; set; }

        /// <summary>
        /// Gets or sets the button content.
        /// </summary>
        public string Content { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the button Argument.
        /// </summary>
        public string Argument { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the button ActivationType.
        /// </summary>
        public string ActivationType { get; set; } = "background";

        /// <summary>
        /// Gets or sets the button style.
        /// </summary>
        public string HintButtonStyle { get; set; } = string.Empty;
    }
}
