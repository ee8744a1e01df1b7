/*
 * Holds one batch's settings: whether batching is on, the interval in seconds, and its event key.
 */
using VELVEREN.Win32.Agent.Entity.TimerThread;

namespace VELVEREN.Win32.Utilities.Batching
{
    public class BatchConfig
    {
        public bool IsBatchingEnabled { get; set; }

        public int BatchIntervalInSec { get; set; }

        public EventKey BatchEventName { get; set; }
    }
}
