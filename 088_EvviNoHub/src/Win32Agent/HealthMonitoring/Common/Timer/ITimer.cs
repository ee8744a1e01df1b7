/*
 * Abstracts a System.Timers-style timer whose Elapsed event fires once or repeatedly, depending on
 * autoReset.
 */
using System.Timers;

namespace EvviNo.Hub.Win32Agent.HealthMonitoring.Common.Timer
{
    public interface ITimer
    {
        event ElapsedEventHandler Elapsed;

        void Start(double interval, bool autoReset);
    }
}
