/*
 * Kind of log collected; Unknown, 0, is the default value.
 */
namespace VELVEREN.Win32.Agent.Entity.Diagnostic.Enums
{
    public enum LogType
    {
        Unknown = 0,
        AppLog = 1,
        CrashLog = 2,
        DeviceLog = 3
    }
}
