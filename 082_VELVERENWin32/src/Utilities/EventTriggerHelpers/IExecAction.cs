/*
 * Wraps a Task Scheduler ExecAction and exposes the library object through GetAction.
 */
using Microsoft.Win32.TaskScheduler;

namespace VELVEREN.Win32.Utilities.EventTriggerHelpers
{
    public interface IExecAction
    {
		ExecAction GetAction();
    }
}
