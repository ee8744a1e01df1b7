namespace VELVEREN.Win32.Agent.Entity.Notification
{
    /// <summary>
    /// Response sent from the user process to the service for a reboot notification.
    /// </summary>
    public class RebootNotificationResponse
    {
        public RebootResponseType SnoozeTime { get; set; }
    }
}
