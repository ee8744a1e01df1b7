/*
 * Starts a repair of the Hub's MSI installation. TriggerRepair reads the product code from the
 * registry through GetHubProductCode and passes it to LaunchRepair. GetHubProductCode checks the
 * 32-bit uninstall key first and the 64-bit key only when that yields nothing. LaunchRepair checks
 * that the code parses as a GUID, builds a time-stamped log path and a command line, and starts
 * cmd.exe hidden through the process wrapper. Each method catches its own exceptions, logs them
 * and returns false or null instead of throwing.
 */
namespace EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Implementation
{
    using System;
    using System.Diagnostics;
    using System.IO;

    using Microsoft.Extensions.Logging;

    using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.RegistryHelper;
    using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.Wrapper;
    using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.Wrapper.Interface;
    using EvviNo.Hub.Win32Agent.HealthMonitoring.Entity;
    using EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Interface;

    /// <summary>
    /// Trigger repair actions
    /// </summary>
    public class RepairTrigger : ITriggerRepair
    {
        private readonly IRegistryHelper registryHelper;

        private readonly IProcessWrapper processWrapper;

        private readonly ILogger<RepairTrigger> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="RepairTrigger"/> class.
        /// </summary>
        /// <param name="registryHelper">The Registry helper</param>
        /// <param name="processWrapper">The wrapper for system diagnostics process</param>
        /// <param name="logger">The logger helper</param>
        public RepairTrigger(IRegistryHelper registryHelper, IProcessWrapper processWrapper, ILogger<RepairTrigger> logger)
        {
            this.registryHelper = registryHelper;
            this.processWrapper = processWrapper;
            this.logger = logger;
        }

        /// <summary>
        /// Triggers the repair of the Hub
        /// </summary>
        /// <returns>Returns true if the trigger repair was performed or false otherwise.</returns>
        public bool TriggerRepair()
        {
            try
            {
                var productCode = this.GetHubProductCode();
                logger.LogDebug("The ProductCode of the Hub is  : {productCode}", productCode);

                // Whitespace-only codes are rejected as well, and the null that GetHubProductCode
                // returns after a registry exception also lands in the else branch.
                if (!string.IsNullOrWhiteSpace(productCode))
                {
                    return this.LaunchRepair(productCode);
                }
                else
                {
                    logger.LogError($"Failed to Trigger Hub Repair due to Product code being null or empty.");
                }
            }
            catch (Exception e)
            {
                this.logger.LogError(e, "Trigger of hub repair failed");
            }

            // Reached after an empty product code or an exception; a true result comes only from
            // LaunchRepair.
            return false;
        }
      
        /// <summary>
        /// Launch the Repair for Hub product via msi repair
        /// </summary>
        /// <param name="productCode">Product code of the hub installer msi</param>
        /// <returns>True if the repair was lauched or false otherwise.</returns>
        public bool LaunchRepair(string productCode)
        {
            try
            {
                // The parsed GUID is discarded, so the original string, braces or not, is what
                // goes into the command.
                if (!Guid.TryParse(productCode, out _))
                {
                    logger.LogError($"Could not launch hub repair due to an invalid product code.");
                    return false;
                }

                // ExpandEnvironmentVariables resolves %programdata%; the ddMMyyyy_HHmmss stamp
                // uses local time, so two launches in the same second share one log file name.
                string installerRepairLogPath = Environment.ExpandEnvironmentVariables(
                    string.Format("%programdata%\\Lanvaren\\UnifiedAgent\\Logs\\InstallerRepairLog_{0:ddMMyyyy_HHmmss}.log", DateTime.Now));

                // The format string receives the product code as {0} and the log path as {1}; the
                // result becomes the arguments passed to cmd.exe.
                var msiArgs = string.Format(Constants.RepairHubMsiCommand, productCode, installerRepairLogPath);

                // UseShellExecute must be false for standard output and error to be redirected.
                var processStartInfo = new ProcessStartInfo
                {
                    FileName = Path.Combine(Environment.SystemDirectory, "cmd.exe"),
                    Arguments = msiArgs,
                    UseShellExecute = false,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };

                // StandardError is read below from the same wrapper instance that Start is called
                // on.
                var launchProcess = this.processWrapper;

                if (!launchProcess.Start(processStartInfo))
                {
                    logger.LogError($"Could not launch hub repair.");
                    return false;
                }

                // Result blocks until the stream is read to its end, that is until the child
                // closes standard error; a null stream leaves error null and counts as success.
                var error = launchProcess.StandardError?.ReadToEndAsync();

                // Any non-whitespace text on standard error is treated as failure even though the
                // process started.
                if (!string.IsNullOrWhiteSpace(error?.Result))
                {
                    logger.LogError($"Error occurred while Launching Hub repair command: {{error}}", error.Result);
                    return false;
                }
                else
                {
                    logger.LogInformation($"Repair triggered successfully for Hub");
                    return true;
                }
            }
            catch (Exception ex)
            {
                // An exception, for example from reading the stream, is logged and the method
                // falls through to return false.
                logger.LogError(ex, $"Error in Launching Hub repair command");
            }

            return false;
        }

        /// <summary>
        /// Gets the Hub Product Code from Registry
        /// </summary>
        /// <returns>Hub Product Code</returns>
        private string GetHubProductCode()
        {
            try
            {
                var registryHelper = this.registryHelper;

                var productCode = registryHelper.GetHubProductCodeFromRegistry(Constants.HubInstallerDisplayName, Constants.Uninstall32RegistryKey);

                if (string.IsNullOrEmpty(productCode))
                {
                    // The 64-bit key is consulted only when the 32-bit lookup returns null or
                    // empty.
                    productCode = registryHelper.GetHubProductCodeFromRegistry(Constants.HubInstallerDisplayName, Constants.Uninstall64RegistryKey);
                }

                return productCode;
            }
            catch (Exception ex)
            {
                // On an exception the method returns null, which TriggerRepair treats like a
                // missing code.
                this.logger.LogError(ex, $"Unable to get Hub Product code");
            }

            return null;
        }
    }
}
