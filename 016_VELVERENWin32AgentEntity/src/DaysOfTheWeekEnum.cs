/*
 * Sunday is 0 through Saturday 6, the same numbering as System.DayOfWeek.
 */
namespace VELVEREN.Win32.Agent.Entity
{
    public enum DaysOfTheWeekEnum
    {
        Sunday = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 3,
        Thursday = 4,
        Friday = 5,
        Saturday = 6
    }
}
