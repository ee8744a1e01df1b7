/*
 * Wraps one System.Timers.Timer: handlers attach through Elapsed, and Start sets the interval in
 * milliseconds and the repeat mode before enabling it; with autoReset false it fires once.
 */
using System.Timers;

namespace EvviNo.Hub.Win32Agent.HealthMonitoring.Common.Timer
{
    public class TimerOperation : ITimer
    {
        public event ElapsedEventHandler Elapsed
        {
            add
            {
                timer.Elapsed += value;
            }

            remove
            {
                timer.Elapsed -= value;
            }
        }

        public void Start(double interval, bool autoReset)
        {
            timer.Interval = interval;
            timer.AutoReset = autoReset;
            timer.Enabled = true;
        }

        private readonly System.Timers.Timer timer = new System.Timers.Timer();
    }
}
