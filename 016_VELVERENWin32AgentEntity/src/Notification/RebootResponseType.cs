namespace VELVEREN.Win32.Agent.Entity.Notification
{
    /// <summary>
    /// The user's answer to a reboot notification.
    /// </summary>
    public enum RebootResponseType
    {
        RebootNow,
        Snooze15Minutes,
        Snooze1Hour,
        SnoozeTomorrow,

        // Sent when the user presses the restart-now button.
        Forced = RebootNow,
    }
}
