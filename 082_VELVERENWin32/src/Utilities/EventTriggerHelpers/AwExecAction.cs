/*
 * Wraps a Task Scheduler ExecAction behind IExecAction; the action is built once from the
 * executable path, argument and working directory.
 */
using Microsoft.Win32.TaskScheduler;

namespace VELVEREN.Win32.Utilities.EventTriggerHelpers
{
    public class AwExecAction : IExecAction
    {
        private readonly ExecAction execAction;

        /// <summary>
        /// Leaves the action null, so GetAction returns null.
        /// </summary>
        public AwExecAction()
        {
        }

        public AwExecAction(string executablePath, string argument, string workingDirectory)
        {
            execAction = new ExecAction(executablePath, argument, workingDirectory);
        }

        public ExecAction GetAction()
        {
            return execAction;
        }
    }
}
