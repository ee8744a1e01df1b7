using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.ProcessStartHelper
{
    /// <summary>
    /// <see cref="IAwProcess"/> over a <see cref="Process"/>.
    /// </summary>
    public class AwProcess : IAwProcess
    {
        private Process process;

        public string ProcessName => this.process?.ProcessName;

        public StreamReader StandardOutput => this.process?.StandardOutput;

        public StreamReader StandardError => this.process?.StartInfo.RedirectStandardError == true ? this.process.StandardError : null;

        public StreamWriter StandardInput => this.process?.StandardInput;

        public bool HasExited => this.process == null || this.process.HasExited;

        public int ExitCode => this.process.ExitCode;

        public int Id => this.process.Id;

        public void Assign(Process process) => this.process = process;

        public bool Start(ProcessStartInfo info)
        {
            this.process = new Process { StartInfo = info };
            return this.process.Start();
        }

        public Process[] GetProcessesByName(string processName, bool throwOnError = true)
        {
            try
            {
                return Process.GetProcessesByName(processName);
            }
            catch (Exception) when (!throwOnError)
            {
                return new Process[0];
            }
        }

        public bool WaitForExit(int timeOut = -1) => this.process.WaitForExit(timeOut);

        public Task<bool> WaitForExitAsync(int timeOut = -1) => Task.Run(() => this.process.WaitForExit(timeOut));

        public Task WaitForExitAsync(CancellationToken cancellation) => Task.Run(() =>
        {
            while (!this.process.WaitForExit(200))
            {
                cancellation.ThrowIfCancellationRequested();
            }
        }, cancellation);

        public void Kill() => this.process.Kill();

        public int ExecuteProcess(Process process, int timeout, int? extendedTimeout = null)
        {
            this.process = process;
            process.Start();
            if (!process.WaitForExit(timeout) && !(extendedTimeout.HasValue && process.WaitForExit(extendedTimeout.Value)))
            {
                process.Kill();
                return -1;
            }

            return process.ExitCode;
        }

        public async Task KillProcessTreeAsync(int timeoutInSeconds = 30)
        {
            if (this.HasExited)
            {
                return;
            }

            // Grace period for the process to end on its own, then the tree is killed with taskkill.
            if (await this.WaitForExitAsync(timeoutInSeconds * 1000).ConfigureAwait(false))
            {
                return;
            }

            using (var taskKill = Process.Start(new ProcessStartInfo("taskkill", $"/T /F /PID {this.process.Id}") { CreateNoWindow = true, UseShellExecute = false }))
            {
                taskKill?.WaitForExit();
            }

            if (!this.process.HasExited)
            {
                this.process.Kill();
            }
        }
    }
}
