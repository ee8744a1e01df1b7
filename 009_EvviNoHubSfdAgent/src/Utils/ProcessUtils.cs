using System;
using System.Diagnostics;
using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent.Diagnostics;

namespace EvviNo.Hub.SfdAgent.Utils
{
    /// <summary>
    /// Runs a command line without a window and waits for it.
    /// </summary>
    public static class ProcessUtils
    {
        /// <summary>
        /// Runs <paramref name="commandLine"/> (program, then its arguments) and returns its exit code; a process that
        /// outlives <paramref name="timeout"/> is killed and gives -1, one that cannot start gives its error code.
        /// </summary>
        public static async Task<int> RunCommandAsync(string commandLine, TimeSpan timeout)
        {
            var line = commandLine.Trim();
            var split = line.IndexOf(' ');
            var startInfo = new ProcessStartInfo(split < 0 ? line : line.Substring(0, split), split < 0 ? string.Empty : line.Substring(split + 1))
            {
                UseShellExecute = false,
                CreateNoWindow = true,
            };

            try
            {
                using (var process = Process.Start(startInfo))
                {
                    var exited = await Task.Run(() => process.WaitForExit((int)timeout.TotalMilliseconds)).ConfigureAwait(false);
                    if (!exited)
                    {
                        Logger.TraceSource.Warning($"'{commandLine}' did not finish in {timeout}, killing it.");
                        process.Kill();
                        return -1;
                    }

                    return process.ExitCode;
                }
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error($"Unable to run '{commandLine}': {e.Message}");
                return e.HResult;
            }
        }
    }
}
