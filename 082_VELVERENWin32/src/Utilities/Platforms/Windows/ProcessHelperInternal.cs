/*
 * Thin instance wrappers over System.Diagnostics.Process, so callers can work with processes
 * through IProcessHelperInternal. Each member forwards to one Process call, and exceptions reach
 * the caller, apart from the guards in Kill and ProcessName.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Common.Extensions;

namespace VELVEREN.Win32.Utilities.Platforms.Windows
{
    public class ProcessHelperInternal : IProcessHelperInternal
    {
        public Process[] GetProcessesByName(string name)
        {
           return Process.GetProcessesByName(name);
        }

        public Process GetProcessById(int id)
        {
            return Process.GetProcessById(id);
        }

        /// <summary>
        /// Returns true at once for a process that has ended; otherwise it reports HasExited right
        /// after Kill, which can still be false while the process is shutting down.
        /// </summary>
        public bool Kill(Process process)
        {
            if (process.HasExited)
            {
                return true;
            }

            process.Kill();
            return process.HasExited;
        }

        public bool HasExited(Process process)
        {
            return process.HasExited;
        }

        public int Id(Process process)
        {
            return process.Id;
        }

        public int ExitCode(Process process)
        {
            return process.ExitCode;
        }

        public StreamReader StandardOutput(Process process)
        {
            return process.StandardOutput;
        }

        public StreamReader StandardError(Process process)
        {
            return process.StandardError;
        }

        public string ProcessName(Process process)
        {
            // ProcessName throws for a process that has ended, so a null or ended process yields
            // "unknown".
            return process?.HasExited == false ? process.ProcessName : "unknown";
        }

        public bool CloseMainWindow(Process process)
        {
            return process.CloseMainWindow();
        }

        public Task WaitForExitAsync(Process process, CancellationToken cancellationToken = default(CancellationToken))
        {
            return process.WaitForExitAsync(cancellationToken);
        }

        public Process Start(ProcessStartInfo startInfo)
        {
            // Process.Start can return null when no new process was started, for example when
            // shell execute hands the request to a running one.
            return Process.Start(startInfo);
        }

        public void Close(Process process)
        {
            process.Close();
        }
    }
}
