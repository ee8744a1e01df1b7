/*
 * Exposes one process through properties and methods, bound either by Assign to an existing
 * Process or by Start with start info.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.ProcessStartHelper
{
    public interface IAwProcess
    {
        string ProcessName { get; }

        StreamReader StandardOutput { get; }

        StreamReader StandardError { get; }

        StreamWriter StandardInput { get; }

        bool HasExited { get; }

        int ExitCode { get; }

        void Assign(Process process);

        bool Start(ProcessStartInfo info);

        Process[] GetProcessesByName(string processName, bool throwOnError = true);

        /// <summary>
        /// Both wait methods that take a timeout default it to -1 when it is omitted.
        /// </summary>
        bool WaitForExit(int timeOut = -1);

        Task<bool> WaitForExitAsync(int timeOut = -1);
        Task WaitForExitAsync(CancellationToken cancellation);

        int Id { get; }

        void Kill();
        /// <summary>
        /// ExecuteProcess takes a Process argument rather than using the bound one, and its
        /// extended timeout is null when omitted.
        /// </summary>
        int ExecuteProcess(Process process, int timeout, int? extendedTimeout = null);
        /// <summary>
        /// This timeout is given in seconds and defaults to 30, unlike the -1 defaults of the wait
        /// methods.
        /// </summary>
        Task KillProcessTreeAsync(int timeoutInSeconds = 30);
    }
}
