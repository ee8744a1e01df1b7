/*
 * Wraps a Task Scheduler event trigger behind IEventTrigger, so callers configure it through
 * SetBasic and then pass the underlying EventTrigger to a task definition.
 */
using Microsoft.Win32.TaskScheduler;

namespace VELVEREN.Win32.Utilities.EventTriggerHelpers
{
    public class AwEventTrigger : IEventTrigger
    {
        private readonly EventTrigger eventTrigger;

        public AwEventTrigger()
        {
            eventTrigger = new EventTrigger();
        }

        public void SetBasic(string logName, string logType, int eventId)
        {
            eventTrigger.SetBasic(logName, logType, eventId);
        }

        public EventTrigger GetTrigger()
        {
            return eventTrigger;
        }
    }
}
