/*
 * Runs the command-line configuration executable against a settings file and reports whether it
 * succeeded. ApplyCctkCommandAsync builds the install path from the 32-bit Program Files folder
 * plus an architecture subfolder. It quotes the password and file path with QuoteArgument and
 * starts the process through the injected IAwProcess. Both output streams are read from the moment
 * of start, and the exit is awaited in slices up to a total budget. The result is true only for a
 * run that finishes within the budget with exit code 0; a timeout or any exception yields false.
 */
using VELVEREN.Win32.Utilities.ProcessStartHelper;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace VELVEREN.Win32.AgentHandler.Interrogator.Bios
{
    public class ConfigurationPackageService : IConfigurationPackageService
    {
        private const string X86 = "X86";

        private const string X64 = "X86_64";

        private const string CCTK_SUBPATH = @"Dell\Command Configure\";

        /// <summary>
        /// Total wait budget, spent in ten slices of TIMEOUT / 10 = 30000 each.
        /// </summary>
        private const int TIMEOUT = 300000;

        private readonly ILogger<ConfigurationPackageService> logger;

        /// <summary>
        /// AwProcess.
        /// </summary>
        public IAwProcess AwProcess { get; set; }

        public ConfigurationPackageService(IAwProcess awProcess, ILogger<ConfigurationPackageService> logger)
        {
            AwProcess = awProcess;
            this.logger = logger;
        }

        /// <summary>
        /// Apply the rapid setting changes file through CCTK
        /// </summary>
        public async Task<bool> ApplyCctkCommandAsync(string password, string cctkFileContentPath)
        {
            try
            {
                var programFilesX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                // Joining the two relative parts gives a relative subfolder, picked by the bitness
                // of the operating system rather than of the process. It is then joined to the
                // Program Files (x86) path.
                var cctkArchFolder = Path.Combine(CCTK_SUBPATH, Environment.Is64BitOperatingSystem ? X64 : X86);
                var cctkExecutablePath = Path.Combine(programFilesX86, cctkArchFolder);
                logger.LogDebug("CctkExecutablePath={cctkExecutablePath}", cctkExecutablePath);
                // Both values are quoted so that spaces or quotes in the password or path stay
                // inside a single argument.
                var arguments = $"--valsetuppwd={QuoteArgument(password)} --infile {QuoteArgument(cctkFileContentPath)}";

                // UseShellExecute must be false for the output and error redirection to be
                // allowed; no window or error dialog appears.
                var startInfo = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = Path.Combine(cctkExecutablePath, "cctk.exe"),
                    WorkingDirectory = cctkExecutablePath,
                    Arguments = arguments,
                    ErrorDialog = false,
                    CreateNoWindow = true,
                    WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false
                };

                AwProcess.Start(startInfo);
                var outputTask = AwProcess.StandardOutput.ReadToEndAsync();
                var errorTask = AwProcess.StandardError.ReadToEndAsync();

                var isFinished = false;
                var timeout = TIMEOUT;
                // The assignment inside the condition keeps each wait's result. With a budget of
                // 300000 and slices of 30000, at most ten waits run. Once the budget reaches 0,
                // the loop stops without waiting again and leaves isFinished false.
                while (timeout > 0 && !(isFinished = await AwProcess.WaitForExitAsync(ConfigurationPackageService.TIMEOUT / 10).ConfigureAwait(false)))
                {
                    logger.LogInformation("Waiting for CCTK execution to complete.");
                    timeout -= ConfigurationPackageService.TIMEOUT / 10;
                }

                if (!isFinished)
                {
                    logger.LogError("CCTK execution timeout.");
                    return false;
                }

                var output = string.Empty;
                var error = string.Empty;
                // Output is drained from the start so the pipes never fill; the reads are
                // awaited only after exit, when the streams close.
                if (AwProcess.HasExited)
                {
                    output = await outputTask.ConfigureAwait(false);
                    error = await errorTask.ConfigureAwait(false);
                }

                // The tool's output is logged; a finished run counts as applied only when the
                // tool exits with 0.
                logger.LogDebug("output - {output} Error - {error}", output, error);
                return AwProcess.ExitCode == 0;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "ApplyCctkCommand exception");
                return false;
            }
        }

        /// <summary>
        /// Escapes a value for Windows command-line parsing. Backslashes directly before a quote
        /// are doubled and the quote gets a backslash. Trailing backslashes are doubled so they
        /// cannot escape the closing quote, and null becomes an empty quoted string.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            var escaped = Regex.Replace(value ?? string.Empty, @"(\\*)""", @"$1$1\""");
            // For example, C:\dir\ becomes C:\dir\\ and is returned as "C:\dir\\", which parses
            // back to C:\dir\, while a\"b is turned into a\\\"b by the first replacement.
            escaped = Regex.Replace(escaped, @"(\\+)$", "$1$1");
            return $"\"{escaped}\"";
        }
    }
}
