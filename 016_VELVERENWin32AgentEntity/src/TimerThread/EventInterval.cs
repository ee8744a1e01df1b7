namespace VELVEREN.Win32.Agent.Entity.TimerThread
{
    /// <summary>
    /// Lengths of time in seconds, the unit of a timer event that recurs every so many seconds.
    /// </summary>
    public static class EventInterval
    {
        public const int MINUTES = 60;
    }
}
