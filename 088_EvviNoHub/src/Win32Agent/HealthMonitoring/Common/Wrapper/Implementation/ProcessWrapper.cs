/*
 * Wraps one child process held in a field. Start stores it, and the stream, exit and wait members
 * all read that same field, so they must follow a successful Start and always refer to the latest
 * process. StopRecoveryProcessForMaintenance instead works on other processes that it finds by
 * name.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.IO;
using System.Timers;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.Wrapper.Interface;

namespace EvviNo.Hub.Win32Agent.HealthMonitoring.Common.Wrapper.Implementation
{
    public class ProcessWrapper : IProcessWrapper
    {
        private Process process;
        private bool isTimerElapsed;
        private readonly ILogger<ProcessWrapper> logger;

        public ProcessWrapper(ILogger<ProcessWrapper> logger)
        {
            this.logger = logger;
        }

        public StreamReader StandardOutput => process.StandardOutput;

        public StreamReader StandardError => process.StandardError;

        public bool HasExited => process.HasExited;

        public int ExitCode => process.ExitCode;

        /// <summary>
        /// Process.Start can return null without throwing when no new process was started; in that
        /// case this returns false and the field stays null.
        /// </summary>
        public bool Start(ProcessStartInfo info)
        {
            var previousProcess = process;
            process = Process.Start(info);
            previousProcess?.Dispose();
            return process != null;
        }

        /// <summary>
        /// A timeout of 0 only samples HasExited, and a negative one means up to Int32.MaxValue
        /// milliseconds. The loop spins until the timer's handler sets the flag or the process
        /// exits. The flag is then reset so the next call starts clear, and the result is whether
        /// the process has exited.
        /// </summary>
        public bool WaitForExit(int timeOut)
        {
            if (timeOut == 0)
            {
                return process.HasExited;
            }

            if (timeOut < 0)
            {
                timeOut = Int32.MaxValue;
            }

            using (var timer = new System.Timers.Timer(timeOut))
            {
                timer.Elapsed += TimerElapsed;
                timer.Enabled = true;

                do
                {
                }
                while (!isTimerElapsed && !process.HasExited);

                isTimerElapsed = false;
            }

            return process.HasExited;
        }

        public Process[] GetProcessesByName(string processName)
        {
            return Process.GetProcessesByName(processName);
        }

        /// <summary>
        /// The current process is skipped, so a host with the same name survives. Each kill is
        /// waited on for up to 10 seconds, and a failure is logged without stopping the loop.
        /// </summary>
        public void StopRecoveryProcessForMaintenance(string exeName)
        {
            var processes = GetProcessesByName(exeName);
            int currentProcessId;
            using (var currentProcess = System.Diagnostics.Process.GetCurrentProcess())
            {
                currentProcessId = currentProcess.Id;
            }

            foreach (var process in processes)
            {
                using (process)
                {
                    if (process.Id != currentProcessId && !process.HasExited)
                    {
                        try
                        {
                            process.Kill();
                            process.WaitForExit(10000);
                        }
                        catch (Exception exception)
                        {
                            logger.LogError(exception, "Failed to kill the process {processName}", process.ProcessName);
                        }
                    }
                }
            }
        }

        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            isTimerElapsed = true;
        }
    }
}
