namespace VELVEREN.Win32.Agent.Entity.TimerThread
{
    /// <summary>
    /// The enumeration holds the values for representing the recurrence pattern.
    /// This defines the pattern as to how the recurrence id is specified, When the enum is set as MilliSeconds, then the recurrence input will considered to thought of as MilliSeconds.
    /// Based on the selected enum member, the recurrence will be evaluated.
    /// MilliSeconds   - Interval is considered to be milliseconds
    /// Seconds        - Interval is considered to be Seconds.
    /// Minutes        - Interval is considered to be Minutes.
    /// Hour           - Interval is considered to be Hour.
    /// Day            - Interval is considered to be Daily.
    /// Week           - NextDayOfWeek is specified to calculate the next scheduled time.
    /// Month          - NextMonth is specified to calculate the next scheduled time.
    /// ad-hoc     - Ad-hoc basis call based on system design.
    /// </summary>
    public enum Recurrence
    {
        /// <summary>
        /// Recurrence is considered to be milliseconds .
        /// </summary>
        MilliSeconds,

        /// <summary>
        /// Recurrence is considered to be Seconds .
        /// </summary>
        Seconds,

        /// <summary>
        /// Recurrence is considered to be Minutes .
        /// </summary>
        Minutes,

        /// <summary>
        /// Recurrence is considered to be Hour .
        /// </summary>
        Hour,

        /// <summary>
        /// Recurrence is considered to be Daily .
        /// </summary>
        Day,

        /// <summary>
        /// Recurrence is considered to be Weekly .
        /// </summary>
        Week,

        /// <summary>
        /// Recurrence is considered to be Monthly .
        /// </summary>
        Month,

        /// <summary>
        /// Ad-hoc call based on system design.
        /// </summary>
        None,
        // Names the callers use for the members above, as the interval each caller passes reads (a one-time run
        // at a time, a period in seconds, minutes or hours).
        EveryTimeSpan = None,
        FrequencyInterval = Seconds,
        NumberOfRepeats = Hour,
        OnceInSeconds = Seconds,
        CustomSchduleFromTime = None,
        Milliseconds = MilliSeconds,
        Minute = Minutes,
        Minutely = Minutes,
        EveryMin = Seconds,
        EveryMinute = None,
        Hours = Hour,
        Hourly = Hour,
        EveryHour = Hour,
        OnceInHour = Hour,
        Days = Day,
        Daily = Day,
        DAILY = Minutes,
        EveryDay = None,
        RECURRENCETYPE_DAILY = Seconds,
        Weekly = Week,
        WeeklySelectedDays = Week,
        Months = Month,
        Once = None,
        ONCE = None,
        OneTime = None,
        Infinity = Seconds,
        Indefinite = Seconds,
        Periodic = Seconds,
        Interval = Seconds,
        RecurrenceRelativeInSeconds = Seconds,
    }
}
