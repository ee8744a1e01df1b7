namespace EvviNo.IntelligentHub.App.WinUI.ToastNotificationServices.ToastNotificationHelpers.Builders
{
    using System;

    /// <summary>
    /// Similar function as windows ToastNotification constructor for accepting dependency
    /// </summary>
    public class ToastParameters
    {
        /// <summary>
        /// Tag and GroupId together identify a shown toast for later update or removal.
        /// </summary>
        public string GroupId { get; set; }
        public string Tag { get; set; }
        /// <summary>
        /// Null leaves the toast without an expiration time.
        /// </summary>
        public DateTimeOffset? ExpirationTime { get; set; }
        public bool SuppressPopup { get; set; }
    }
}
