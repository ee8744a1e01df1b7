/*
 * Runs the CB launcher check as a scheduled external-app task under the BROADCOM_CB_LAUNCHER key.
 * The recurrence is always DAILY, with the interval taken from the "Win32DataSampleInterval"
 * setting (default 360). InstallAsync delegates to CheckAndStartCbLauncherAsync, and both methods
 * log failures instead of throwing.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.TimerThread;
using Core.Business;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.CbLauncherIntegration;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.TaskScheduler.ExternalApps.Apps.CarbonBlack
{
    public class CarbonBlackInstaller : BaseExternalAppInstaller
    {
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly ICbLauncherResilience cbLauncherResilience;
        private readonly ILogger<CarbonBlackInstaller> logger;

        public CarbonBlackInstaller(
            IAgentSettingBusiness agentSettingBusiness,
            ICbLauncherResilience cbLauncherResilience,
            ILogger<CarbonBlackInstaller> logger)
        {
            Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            Enforce.NotNull(cbLauncherResilience, nameof(cbLauncherResilience));
            Enforce.NotNull(logger, nameof(logger));
            this.agentSettingBusiness = agentSettingBusiness;
            this.cbLauncherResilience = cbLauncherResilience;
            this.logger = logger;
        }

        public override EventKey EventKey => EventKey.BROADCOM_CB_LAUNCHER;

        public override async Task<(Recurrence recurrence, int interval)> GetRecurrenceIntervalAsync()
        {
            try
            {
                var interval =
                    await agentSettingBusiness.GetSettingAsync("Win32DataSampleInterval", 360)
                        .ConfigureAwait(false);
                // Non-positive settings fall back to 360. Example: 0 or -5 gives 360, while 720 is
                // kept as 720.
                return (Recurrence.DAILY, interval > 0 ? interval : 360);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed while getting interval for CB Launcher.");
            }

            // Reached only when reading the setting throws, and it returns the same default as a
            // missing setting.
            return (Recurrence.DAILY, 360);
        }

        public override async Task InstallAsync()
        {
            try
            {
                await cbLauncherResilience.CheckAndStartCbLauncherAsync()
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // The exception is swallowed, so a failed start does not surface to the scheduler
                // calling InstallAsync.
                logger.LogError(ex, "Failed while starting CB Launcher.");
            }
        }
    }
}
