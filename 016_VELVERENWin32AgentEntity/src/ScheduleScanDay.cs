/*
 * Sunday is 1 here, not 0 as in DaysOfTheWeekEnum; Everyday is 0 and Never is 8.
 */
namespace VELVEREN.Win32.Agent.Entity
{
    public enum ScheduleScanDay
    {
        Everyday = 0,
        Sunday = 1,
        Monday = 2,
        Tuesday = 3,
        Wednesday = 4,
        Thursday = 5,
        Friday = 6,
        Saturday = 7,
        Never = 8
    }
}
