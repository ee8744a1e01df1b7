/*
 * Labels which monitor a timer event belongs to; Unknown is zero.
 */
namespace EvviNo.Hub.Win32Agent.HealthMonitoring.Common.Timer
{
    public enum TimerEventInstance
    {
        Unknown = 0,
        ServiceMonitor,
        CommandMonitor
    }
}
