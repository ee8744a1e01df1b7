/*
 * Reboot wait options whose values equal their length in minutes, with Never as 0.
 */
namespace VELVEREN.Win32.NortaRia.ProfileEntity.WinRT.Dcu
{
    public enum ScheduledRebootWait
    {
        Never = 0,
        FiveMinutes = 5,
        FifteenMinutes = 15,
        OneHour = 60,
    }
}
