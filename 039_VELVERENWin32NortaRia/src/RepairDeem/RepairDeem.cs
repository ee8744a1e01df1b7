/*
 * Repairs the MSI-installed Deem product by running a silent msiexec repair against its product
 * code. TriggerRepairAsync checks a feature flag, then looks the product up in the
 * installed-application list, and passes its identifier to StartMsiProcessAsync. That method waits
 * for any other Windows Installer operation to finish, up to a deadline, and then launches msiexec
 * with a timestamped verbose log. Both methods report the outcome as a bool, and any exception is
 * logged and turned into false.
 */
using VELVEREN.Win32.Agent.Entity.ApplicationDetails;
using VELVEREN.Win32.Agent.Entity.Process;
using VELVEREN.Win32.Utilities.ApplicationDetailsProvider;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.MSI;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Common;
using EvviNo.Hub.Shared;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.NortaRia.RepairDeem
{
    public class RepairDeem : IRepairDeem
    {
        private readonly IFeatureHelper featureHelper;
        private readonly IApplicationDetailsProvider applicationDetailsProvider;
        private readonly IProcessWrapper processWrapper;
        private readonly IMsiInProgress msiInProgress;
        private readonly ILogger<RepairDeem> logger;
        private readonly IHelper helper;

        /// <summary>
        /// The helper argument is stored like the rest; it is later used to find the system
        /// directory that holds msiexec.exe.
        /// </summary>
        public RepairDeem(IFeatureHelper featureHelper,
            IApplicationDetailsProvider applicationDetailsProvider,
            IProcessWrapper processWrapper,
            IMsiInProgress msiInProgress,
            ILogger<RepairDeem> logger,
            IHelper helper)
        {
            Enforce.NotNull(featureHelper, nameof(featureHelper));
            Enforce.NotNull(applicationDetailsProvider, nameof(applicationDetailsProvider));
            Enforce.NotNull(processWrapper, nameof(processWrapper));
            Enforce.NotNull(msiInProgress, nameof(msiInProgress));
            Enforce.NotNull(logger, nameof(logger));

            this.featureHelper = featureHelper;
            this.applicationDetailsProvider = applicationDetailsProvider;
            this.processWrapper = processWrapper;
            this.msiInProgress = msiInProgress;
            this.logger = logger;
            this.helper = helper;
        }

        /// <summary>
        /// anotherMsiWaitTimeout is in seconds, and the default of 600 allows ten minutes for
        /// another installer to finish. The method returns true only if the msiexec process was
        /// started; every other path, including an exception, returns false.
        /// </summary>
        public async Task<bool> TriggerRepairAsync(int anotherMsiWaitTimeout = 600)
        {
            try
            {
                logger.LogInformation("Repair Deem Action started");
                // The repair runs only when the feature lookup returns true.
                if (!featureHelper.GetFeatureKeyValue("DeemInstallFeatureFlag", true))
                {
                    logger.LogWarning("Deem Install FF disabled, cannot trigger Repair");
                    return false;
                }

                var appDetailsList = await applicationDetailsProvider
                                           .GetApplicationListDetailsAsync(string.Empty, true, true, false)
                                           .ConfigureAwait(false);
                // The product is matched by name, ignoring case, and must have been installed by
                // MSI. A null list gives a null match, which falls through to the "not installed"
                // log.
                var deemInstalledApp = appDetailsList
                    ?.FirstOrDefault(x => "Renvivan EvviNo Experience Management".Equals(x.Name, StringComparison.OrdinalIgnoreCase) && x.InstalledUsingMsi);
                // The identifier is passed to msiexec as the product code for the repair, so a
                // blank one is treated the same as a product that is not installed.
                if (!string.IsNullOrWhiteSpace(deemInstalledApp?.Identifier))
                {
                    return await StartMsiProcessAsync(deemInstalledApp.Identifier, anotherMsiWaitTimeout).ConfigureAwait(false);
                }

                logger.LogInformation("Deem component not installed, cannot trigger Repair");
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to trigger Deem repair");
            }

            return false;
        }

        private async Task<bool> StartMsiProcessAsync(string productCode, int anotherMsiWaitTimeout)
        {
            // The deadline is absolute and in UTC. With the default of 600 the loop polls every 10
            // seconds, so it makes about 60 checks before giving up.
            var timeout = DateTime.UtcNow.Add(TimeSpan.FromSeconds(anotherMsiWaitTimeout));

            while (msiInProgress.MsiAlreadyRunning() && DateTime.UtcNow <= timeout)
            {
                logger.LogInformation("Another Msi Operation is in progress hence waiting 10 secs to trigger Deem Repair.");
                await Task.Delay(TimeSpan.FromSeconds(10)).ConfigureAwait(false);
            }

            // This check runs after the loop, so a deadline that has already passed blocks the
            // repair even if the last poll found no other installer running.
            if (DateTime.UtcNow > timeout)
            {
                logger.LogError("Timed out while waiting for Another Msi Operation is in progress, cannot trigger Repair");
                return false;
            }

            // The file name uses local time as day, month, four-digit year, then 24-hour time.
            // Because it is precise to the second, repeated repairs produce separate log files.
            var deemRepairLogName = $"DeemRepair_{DateTime.Now:ddMMyyyy_HHmmss}.log";
            var deemRepairLogPath = Path.Combine(CommonConstantsBase.DefaultLogsPath, deemRepairLogName);
            // In this msiexec command, /f repairs the product, /quiet suppresses the UI, /l*v
            // writes a verbose log to the quoted path, and REBOOT=ReallySuppress stops the
            // installer from restarting the machine.
            var args = $"/f {productCode} /quiet /l*v \"{deemRepairLogPath}\" INTEGRATION=Hub REBOOT=ReallySuppress";
            await processWrapper
                .StartProcessAsync(new ProcessStartInformation(string.Empty, string.Empty, string.Empty, false, true, true, true)
                {
                    ProcessStartInfo = new ProcessStartInfo
                    {
                        FileName = Path.Combine(helper.GetSystemDirectoryPath(), "msiexec.exe"),
                        Arguments = args,
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        UseShellExecute = false
                    }
                })
                .ConfigureAwait(false);

            logger.LogInformation("Triggered Deem Repair with msiexec and arguments {arguments}", args);
            // The repair's own outcome is not read here; it can be found only in the log file
            // written above.
            return true;
        }
    }
}
