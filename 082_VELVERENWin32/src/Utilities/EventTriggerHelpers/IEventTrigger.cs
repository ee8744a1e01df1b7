/*
 * Wraps a Task Scheduler EventTrigger: SetBasic takes a log name, a type and an event ID, and
 * GetTrigger returns the library object.
 */
using Microsoft.Win32.TaskScheduler;

namespace VELVEREN.Win32.Utilities.EventTriggerHelpers
{
    public interface IEventTrigger
    {
        void SetBasic(string logName, string logType, int eventId);
		EventTrigger GetTrigger();
	}
}
