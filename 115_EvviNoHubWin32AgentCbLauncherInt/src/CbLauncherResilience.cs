/*
 * Starts the CbLauncher sensor installation only when three checks pass in order. First, the
 * settings store must hold both sensor URLs. Second, both URLs must answer an HTTP HEAD request
 * with 200 OK through the utility helper. Third, the stored install status must allow a start.
 * Only then does the execution helper receive the two URLs plus the process timeout and retry
 * interval constants. A failed check just logs and returns, and any exception from the chain is
 * logged and swallowed rather than rethrown.
 */
namespace EvviNo.Hub.Win32Agent.CbLauncherIntegration
{
    using Microsoft.Extensions.Logging;
    using System;
    using System.Threading.Tasks;
    using EvviNo.Hub.Win32Agent.CbLauncherIntegration.Execution;
    using EvviNo.Hub.Win32Agent.CbLauncherIntegration.Settings;
    using EvviNo.Hub.Win32Agent.CbLauncherIntegration.Utilities;
    using EvviNo.Hub.Win32Agent.Common.Util;
    using static EvviNo.Hub.Win32Agent.CbLauncherIntegration.Constants.Constants;

    public class CbLauncherResilience : ICbLauncherResilience
    {
        /// <summary>
        /// Runs cblauncher itself, and is reached only after every check has passed.
        /// </summary>
        private readonly ICbLauncherExecutionHelper executeCbLauncherHelper;
        private readonly ICbLauncherUtilityHelper cblauncherUtilityHelper;
        private readonly ICbLauncherSettings cblauncherSettings;
        private readonly ILogger<CbLauncherResilience> logger;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="executeCbLauncherHelper">Execute Cblaucher Helper</param>
        /// <param name="cblauncherUtilityHelper">CbLauncher Utility Helper</param>
        /// <param name="cblauncherSettings">CbLauncher Settings</param>
        /// <param name="logger">Logger</param>
        public CbLauncherResilience(
            ICbLauncherExecutionHelper executeCbLauncherHelper,
            ICbLauncherUtilityHelper cblauncherUtilityHelper,
            ICbLauncherSettings cblauncherSettings,
            ILogger<CbLauncherResilience> logger)
        {
            Enforce.NotNull(executeCbLauncherHelper, nameof(executeCbLauncherHelper));
            Enforce.NotNull(cblauncherUtilityHelper, nameof(cblauncherUtilityHelper));
            Enforce.NotNull(cblauncherSettings, nameof(cblauncherSettings));

            this.executeCbLauncherHelper = executeCbLauncherHelper;
            this.cblauncherUtilityHelper = cblauncherUtilityHelper;
            this.cblauncherSettings = cblauncherSettings;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public async Task CheckAndStartCbLauncherAsync()
        {
            try
            {
                // The tuple is (both URLs non-blank, MSI URL, config URL); the settings reader
                // catches its own errors and then reports false, so a storage failure also ends in
                // the "No CbSensor URLs" branch.
                var cbsensorURLsAvailable = await this.cblauncherSettings.IsCbSensorURLsAvailableAsync().ConfigureAwait(false);
                bool isCbsensorURLsAvailable = cbsensorURLsAvailable.Item1;
                string cbsensorURL = cbsensorURLsAvailable.Item2;
                string cbsensorConfigURL = cbsensorURLsAvailable.Item3;

                if (isCbsensorURLsAvailable)
                {
                    // URLs are rechecked on each run even though they were validated when saved,
                    // so a stored URL that no longer answers HEAD with 200 OK blocks the launch.
                    if (await cblauncherUtilityHelper.IsCbSensorURLsValidAsync(cbsensorURL, cbsensorConfigURL).ConfigureAwait(false))
                    {
                        // True when no install status is stored, when the last attempt failed to
                        // download the package or the config, or when the status could not be read
                        // at all.
                        if (await this.cblauncherSettings.ShouldStartCbLauncherAsync().ConfigureAwait(false))
                        {
                             // Awaited, so this method finishes only after the execution helper
                             // returns; the timeout and retry interval come from the shared
                             // Constants class.
                             await executeCbLauncherHelper.StartCbLauncherInstallSensorAsync(cbsensorURL, cbsensorConfigURL, CbLauncherProcessTimeOut, CbLauncherProcessRetryTimeInterval).ConfigureAwait(false);
                        }
                    }
                    else
                    {
                        this.logger.LogInformation("cblauncher.exe not executed, Invalid CbSensor URLs entered");
                    }
                }
                else
                {
                    this.logger.LogInformation("No CbSensor URLs in DB");
                }
            }
            catch (Exception exception) 
            {
                // Covers every step including the launch itself; the exception is logged and not
                // rethrown.
                this.logger.LogError(exception, "Error in fetching CbSensor URL and executing cblauncher");
            }  
        }
    }
}
