/*
 * Captured process output and exit code.
 */
namespace VELVEREN.Win32.Agent.Entity.Process
{
    public class ProcessResult
    {
        public string StandardOutput { get; set; }

        public string StandardError { get; set; }

        public bool IsWaitForExitEnabled { get; set; }

        /// <summary>
        /// int.MinValue marks an exit code that was never set, distinct from a real 0.
        /// </summary>
        public int ExitCode { get; set; } = int.MinValue;
    }
}
