using System;

namespace VELVEREN.Win32.Agent.Entity.Notification
{
    /// <summary>
    /// Reboot settings read from the database: the deadline, the chosen snooze time and the
    /// timeout in seconds before a forced restart.
    /// </summary>
    public class RebootNotificationTimes
    {
        public DateTimeOffset DeadLineTime { get; set; }

        public DateTimeOffset SnoozeDateTime { get; set; }

        public int TimeoutTime { get; set; }
    }
}
