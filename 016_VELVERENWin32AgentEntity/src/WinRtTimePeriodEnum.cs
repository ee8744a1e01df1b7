/*
 * Half of the day, AM 1 and PM 2; 0 names neither.
 */
namespace VELVEREN.Win32.Agent.Entity
{
    public enum WinRtTimePeriodEnum
    {
        AM = 1,
        PM = 2
    }
}
