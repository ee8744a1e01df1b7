namespace VELVEREN.Win32.Agent.Entity.Notification
{
    /// <summary>
    /// Stage of the reboot notification shown to the user.
    /// </summary>
    public enum RebootNotificationTypeEnum
    {
        Initial,
        TwoDays,
        FifteenMinutes,
        Complete,

        // Names the toast builder uses for the choices each stage offers.
        Snooze = Initial,
        Enforce = FifteenMinutes,
        Critical = Complete,
    }
}
