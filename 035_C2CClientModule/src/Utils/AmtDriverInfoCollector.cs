/*
 * Finds Intel management engine and Wi-Fi drivers by running Windows PowerShell with a WMI query
 * over signed PnP drivers. The "name = version" lines it prints are parsed into AmtDriverInfo
 * entries. GetAmtDrivers is the entry point and turns both an empty result and any exception into
 * null. DisplayComponentVersions logs a list line by line, and GetAmtDriversStr flattens a list
 * into one string. Processes start through the injected IProcessWrapper, and all reporting goes
 * through ILogger.
 */
using Intel.Ccs.Client.Abstractions;
using C2CClientModule.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace C2CClientModule.Utils
{
    internal class AmtDriverInfoCollector : IAmtDriverInfoCollector
    {
        private readonly ILogger _logger;
        private readonly IProcessWrapper _processWrapper;
        public AmtDriverInfoCollector(ILogger logger, IProcessWrapper processWrapper)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _processWrapper = processWrapper ?? throw new ArgumentNullException(nameof(processWrapper));
        }
        /// <summary>
        /// Returns null, not an empty list, when nothing is found or collection throws, so callers
        /// must check for null; GetAmtDriversStr accepts either.
        /// </summary>
        public List<AmtDriverInfo> GetAmtDrivers()
        {
            List<AmtDriverInfo> components = new List<AmtDriverInfo>();
            try
            {
                _logger.LogMessage(LogLevel.Information, "Collecting AMT driver information...", nameof(GetAmtDrivers));
                // GetDriversUsingCmd logs its own errors and returns what it collected so far, so
                // this catch covers only exceptions raised outside its handling.
                components = GetDriversUsingCmd();

                if (components.Count == 0)
                {
                    _logger.LogMessage(LogLevel.Information, "No Intel AMT drivers detected.", nameof(GetAmtDrivers));
                    return null;
                }
            }
            catch (Exception ex)
            {
                _logger.LogMessage(LogLevel.Error, $"Error collecting driver information: {ex.Message}", nameof(GetAmtDrivers));
                return null;
            }

            return components;
        }

        /// <summary>
        /// Every failure is logged and yields the list gathered up to that point, which is usually
        /// empty.
        /// </summary>
        private List<AmtDriverInfo> GetDriversUsingCmd()
        {
            List<AmtDriverInfo> components = new List<AmtDriverInfo>();

            try
            {
                string powerShellPath = string.Empty;
                string systemRoot = Environment.GetEnvironmentVariable("SystemRoot");
                // If SystemRoot is unset, powerShellPath stays empty and the existence check is
                // skipped. The wrapper is then handed an empty file name, and the outcome is
                // handled by the null check or the catch below.
                if (systemRoot != null)
                {
                    powerShellPath = System.IO.Path.Combine(systemRoot, @"System32\WindowsPowerShell\v1.0\powershell.exe");

                    if (!System.IO.File.Exists(powerShellPath))
                    {
                        _logger.LogMessage(LogLevel.Error, $"PowerShell executable not found at expected path: {powerShellPath}", nameof(GetDriversUsingCmd));
                        return components;
                    }
                }

                // The script filters Win32_PnPSignedDriver by four DeviceName wildcards and prints
                // each match as DeviceName '=' DriverVersion. Standard output is redirected, with
                // no shell and no window, so the text can be read here.
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = powerShellPath,
                    Arguments = "-NoProfile -NoLogo -Command \"& {\r\n" +
                    "                        Get-WmiObject Win32_PnPSignedDriver | \r\n" +
                    "                        Where-Object {\r\n" +
                    "                            $_.DeviceName -like '*Intel(R) Management Engine Interface*' -or \r\n" +
                    "                            $_.DeviceName -like '*Intel(R) Wireless Manageability*' -or \r\n" +
                    "                            $_.DeviceName -like '*Intel(R) Management and Security Application Local Management*' -or \r\n" +
                    "                            $_.DeviceName -like '*Intel(R) Wi-Fi*'\r\n" +
                    "                        } | \r\n" +
                    "                        ForEach-Object {\r\n" +
                    "                            Write-Host $_.DeviceName '=' $_.DriverVersion\r\n" +
                    "                        }\r\n" +
                    "                    }\"",
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                Process process = null;
                try
                {
                    process = _processWrapper.StartProcess(startInfo);

                    if (process == null)
                    {
                        _logger.LogMessage(LogLevel.Error, "Failed to start PowerShell process via wrapper", nameof(GetDriversUsingCmd));
                        return components;
                    }

                    // Output is read to the end before WaitForExit, so the child cannot stall on a
                    // full output pipe while this method waits.
                    string output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();

                    if (string.IsNullOrEmpty(output))
                    {
                        _logger.LogMessage(LogLevel.Warning, "No driver information returned from PowerShell command", nameof(GetDriversUsingCmd));
                        return components;
                    }

                    // Splitting on both CR and LF with RemoveEmptyEntries handles CRLF endings
                    // without producing blank entries.
                    string[] lines = output.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string line in lines)
                    {
                        if (line.Contains("="))
                        {
                            // A line is kept only when it holds exactly one '='; a name or version
                            // containing '=' splits into three or more parts and is dropped.
                            // Example: "Intel(R) Wi-Fi X = 1.2.3" trims to "Intel(R) Wi-Fi X" and
                            // "1.2.3".
                            string[] parts = line.Split('=');
                            if (parts.Length == 2)
                            {
                                string deviceName = parts[0].Trim();
                                string driverVersion = parts[1].Trim();

                                // Repeats the script's filter in C#, so other output lines that
                                // happen to contain '=' are not taken as drivers. Contains here is
                                // case-sensitive, whereas PowerShell -like is not.
                                if (deviceName.Contains("Intel(R) Management Engine Interface") ||
                                    deviceName.Contains("Intel(R) Wireless Manageability") ||
                                    deviceName.Contains("Intel(R) Management and Security Application Local Management") ||
                                    deviceName.Contains("Intel(R) Wi-Fi"))
                                {
                                    components.Add(new AmtDriverInfo
                                    {
                                        DeviceName = deviceName,
                                        DriverVersion = driverVersion
                                    });
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Disposes the process on every exit path, including the early returns inside
                    // the try.
                    process?.Dispose();
                }
            }
            catch (Exception ex)
            {
                _logger.LogMessage(LogLevel.Error, $"Error executing PowerShell command: {ex.Message}", nameof(GetDriversUsingCmd));
            }

            return components;
        }

        /// <summary>
        /// Expects a non-null list; passing the null that GetAmtDrivers can return would throw in
        /// the foreach.
        /// </summary>
        public void DisplayComponentVersions(List<AmtDriverInfo> components)
        {
            _logger.LogMessage(LogLevel.Information, "------------------ Intel AMT drivers --------------------", nameof(DisplayComponentVersions));
            foreach (var comp in components) {
                _logger.LogMessage(LogLevel.Information, $"{comp.DeviceName}: {comp.DriverVersion}", nameof(DisplayComponentVersions));
            }
            _logger.LogMessage(LogLevel.Information, "---------------------------------------------------------", nameof(DisplayComponentVersions));
        }

        /// <summary>
        /// Joins entries as "name: version" separated by " | "; for example, two drivers give "A: 1
        /// | B: 2". Both null and empty input return the fixed message.
        /// </summary>
        public string GetAmtDriversStr(List<AmtDriverInfo> components) {
            if (components == null || components.Count == 0)
                return "No Intel AMT drivers detected.";

            return string.Join(" | ", components.ConvertAll(comp => $"{comp.DeviceName}: {comp.DriverVersion}"));
        }
    }
}
