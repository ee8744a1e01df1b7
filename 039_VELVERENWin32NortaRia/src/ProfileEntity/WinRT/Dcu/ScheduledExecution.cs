/*
 * Scheduled execution switch, stored as On = 1 and Off = 0.
 */
namespace VELVEREN.Win32.NortaRia.ProfileEntity.WinRT.Dcu
{
    public enum ScheduledExecution
    {
        On = 1,
        Off = 0
    }
}
