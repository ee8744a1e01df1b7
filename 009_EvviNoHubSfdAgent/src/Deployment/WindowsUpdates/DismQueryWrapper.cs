using System;
using System.Diagnostics;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using EvviNo.Hub.SfdAgent.Diagnostics;

namespace EvviNo.Hub.SfdAgent.Deployment.WindowsUpdates
{
    /// <summary>
    /// Wrapper for DISM query operations to ensure consistent behavior and proper error handling.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DismQueryWrapper : IDismQueryWrapper
    {
        private static readonly TimeSpan DismTimeout = TimeSpan.FromMinutes(30);
        
        /// <summary>
        /// Executes a DISM query with proper error handling and timeout protection.
        /// </summary>
        /// <returns>A tuple containing the exit code and output from the DISM command.</returns>
        public (int, string) ExecuteDismQuery()
        {
            try
            {
                return ExecuteDismQueryInternal();
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error("Error executing DISM query: " + ex.Message);
                return (-1, string.Empty);
            }
        }

        private static (int ExitCode, string Output) ExecuteDismQueryInternal()
        {
            // Use System.32 DISM for correct Exit Codes on 64-bit OS
            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                FileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "dism.exe"),
                Arguments = "/English /Online /Get-Packages",
                UseShellExecute = false,
                WindowStyle = ProcessWindowStyle.Hidden,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };

            using (Process process = Process.Start(startInfo))
            {
                string output = process.StandardOutput.ReadToEnd();
                
                // Add timeout protection for process execution
                if (!process.WaitForExit((int)DismTimeout.TotalMilliseconds))
                {
                    Logger.TraceSource.Warning($"DISM query timed out after {DismTimeout.TotalSeconds} seconds. Killing process.");
                    try 
                    {
                        process.Kill();
                    }
                    catch (Exception killEx)
                    {
                        Logger.TraceSource.Error("Error killing DISM process: " + killEx.Message);
                    }
                    return (-1, output);
                }

                int exitCode = process.ExitCode;
                Logger.TraceSource.Information($"DISM query completed with exit code: {exitCode}");
                return (exitCode, output);
            }
        }
    }
}
