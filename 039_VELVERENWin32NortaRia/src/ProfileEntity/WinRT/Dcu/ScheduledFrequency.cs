/*
 * Schedule frequency values, numbered from 1 for Never to 3 for Monthly.
 */
namespace VELVEREN.Win32.NortaRia.ProfileEntity.WinRT.Dcu
{
    public enum ScheduledFrequency
    {
        Never = 1,
        Weekly = 2,
        Monthly = 3
    }
}
