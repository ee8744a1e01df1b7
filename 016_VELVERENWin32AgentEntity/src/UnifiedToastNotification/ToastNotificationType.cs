namespace VELVEREN.Win32.Agent.Entity.UnifiedToastNotification
{
    /// <summary>
    /// To identifying the type of toast notification.
    /// </summary>
    public enum ToastNotificationType
    {
        ServerTimeDifference,

        UserReassignment,
    }
}
