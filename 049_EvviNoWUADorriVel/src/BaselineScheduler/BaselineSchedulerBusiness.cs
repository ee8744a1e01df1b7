/*
 * Applies, reapplies and settles baselines, choosing one of two delivery paths on each call. Each
 * apply method first asks baselineHelper whether baseline delivery via DSM is supported. If it is,
 * the method builds a BaselineConfiguration and calls ProcessExistingBaselinesAsync. If not, it
 * calls ProcessHandlersAsync with the current process name and three positional flags. The
 * remaining methods pass straight through to baselineClient, or read the sample interval from
 * agent settings. No state is kept between calls beyond the injected services.
 */
using VELVEREN.Win32.BaselineGPO.Interface;
using VELVEREN.Win32.BaselineGPO.Model;
using Core.Business;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using static EvviNo.Hub.Common.Constants;
using EvviNo.WUA.DorriVel.BaselineScheduler.Interfaces;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace EvviNo.WUA.DorriVel.BaselineScheduler
{
    public sealed class BaselineSchedulerBusiness : IBaselineSchedulerBusiness
    {
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IBaselineClient baselineClient;
        private readonly IBaselineHelper baselineHelper;
        private readonly ILogger<BaselineSchedulerBusiness> logger;

        public BaselineSchedulerBusiness(IAgentSettingBusiness agentSettingBusiness, IBaselineClient baselineClient, IBaselineHelper baselineHelper, ILogger<BaselineSchedulerBusiness> logger)
        {
            Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            Enforce.NotNull(baselineClient, nameof(baselineClient));
            Enforce.NotNull(baselineHelper, nameof(baselineHelper));

            this.agentSettingBusiness = agentSettingBusiness;
            this.baselineClient = baselineClient;
            this.baselineHelper = baselineHelper;
            this.logger = logger;
        }

        public async Task<int> GetDataSampleIntervalAsync()
        {
            // The default of 360 covers a missing setting, and the check below also replaces a
            // stored zero or negative value. For example, a stored -5 gives 360 and a stored 720
            // gives 720.
            var sampleInterval = await agentSettingBusiness.GetSettingAsync("Win32DataSampleInterval", 360).ConfigureAwait(false);
            return sampleInterval > 0 ? sampleInterval : 360;
        }

        public async Task ExecuteBaselineAsync()
        {
            // On DSM-capable devices this method does nothing; it drives only the handler path.
            if (!await this.baselineHelper.IsBaselineDeliveryViaDsmSupported().ConfigureAwait(false))
            {
                // All three flags are false here. Reapply passes true and forceReapply in the
                // first two flags, and the user-baseline path passes true only in the third.
                await this.baselineClient.ProcessHandlersAsync(Process.GetCurrentProcess().ProcessName, false, false, false).ConfigureAwait(false);
            }
        }

        public async Task ApplyBaselineOnceLgpoExecutableInstalled()
        {
            // On the DSM path, existing baselines are reapplied without force. Otherwise the same
            // handler call as ExecuteBaselineAsync runs.
            if (await this.baselineHelper.IsBaselineDeliveryViaDsmSupported().ConfigureAwait(false))
            {
                logger.LogDebug("Reapplying baselines since LGPO.exe is now available.");

                // The session state is read at call time, so the configuration reflects whether a
                // user is logged on at that moment.
                var isUserSessionActive = await this.baselineHelper.IsActiveUserSessionAsync().ConfigureAwait(false);
                var baselineConfiguration = new BaselineConfiguration(
                    reapply: true,
                    forceReapply: false,
                    isActiveUserSession: isUserSessionActive,
                    onlyApplyUserSession: false,
                    isBaselineNoUserFeatureEnabled: true,
                    isBaselineViaDsmFeatureEnabled: true
                    );
                await this.baselineClient.ProcessExistingBaselinesAsync(baselineConfiguration).ConfigureAwait(false);
            }
            else
            {
                await this.baselineClient.ProcessHandlersAsync(Process.GetCurrentProcess().ProcessName, false, false, false).ConfigureAwait(false);
            }
        }

        public async Task<bool> IsBaselineExistAsync()
        {
            // This is a pure pass-through to the client's LGPO baseline check.
            return await this.baselineClient.IsLgpoBaselineExistAsync().ConfigureAwait(false);
        }

        public async Task<bool> ClearBaselinesAsync()
        {
            // This is a pure pass-through; the client's result states whether clearing succeeded.
            return await this.baselineClient.ClearBaselinesAsync().ConfigureAwait(false);
        }

        public async Task ReapplyBaselineAsync(bool forceReapply = false)
        {
            if (await this.baselineHelper.IsBaselineDeliveryViaDsmSupported().ConfigureAwait(false))
            {
                // A forced reapply is only served by the handler path; on DSM devices the method
                // returns without applying anything.
                if (forceReapply)
                {
                    logger.LogDebug("Skip processing force reapply via legacy handlers if baseline is delivered via DSM.");
                    return;
                }

                logger.LogDebug("Reapplying baselines during schedule.");

                var isUserSessionActive = await this.baselineHelper.IsActiveUserSessionAsync().ConfigureAwait(false);
                // The scheduled reapply uses the same configuration as the post-LGPO reapply:
                // reapply on, force off, and the current session state.
                var baselineConfiguration = new BaselineConfiguration(
                    reapply: true,
                    forceReapply: false,
                    isActiveUserSession: isUserSessionActive,
                    onlyApplyUserSession: false,
                    isBaselineNoUserFeatureEnabled: true,
                    isBaselineViaDsmFeatureEnabled: true
                    );
                await this.baselineClient.ProcessExistingBaselinesAsync(baselineConfiguration).ConfigureAwait(false);
            }
            else
            {
                // The first flag is true for a reapply, and forceReapply is passed through
                // unchanged in the second flag.
                await this.baselineClient.ProcessHandlersAsync(Process.GetCurrentProcess().ProcessName, true, forceReapply, false).ConfigureAwait(false);
            }
        }

        public async Task ApplyUserBaselineAsync()
        {
            if (await this.baselineHelper.IsBaselineDeliveryViaDsmSupported().ConfigureAwait(false))
            {
                var isUserSessionActive = await this.baselineHelper.IsActiveUserSessionAsync().ConfigureAwait(false);
                // User policies need a logged-on user, so without one the method logs an error and
                // applies nothing.
                if (!isUserSessionActive)
                {
                    this.logger.LogError("Cannot apply user policies with no active user session");
                    return;
                }

                logger.LogDebug("Applying user policies of baselines since user is logged in.");

                // Only the user session policies are applied; reapply and force reapply
                // stay off.
                var baselineConfiguration = new BaselineConfiguration(
                    reapply: false,
                    forceReapply: false,
                    isActiveUserSession: true,
                    onlyApplyUserSession: true,
                    isBaselineNoUserFeatureEnabled: true,
                    isBaselineViaDsmFeatureEnabled: true
                    );
                await this.baselineClient.ProcessExistingBaselinesAsync(baselineConfiguration).ConfigureAwait(false);
            }
            else
            {
                // On the handler path, only the third flag is set.
                await this.baselineClient.ProcessHandlersAsync(Process.GetCurrentProcess().ProcessName, false, false, true).ConfigureAwait(false);
            }
        }

        public Task<bool> IsFailedCustomBaselineExistAsync()
        {
            // The client's task is returned directly, without an await or ConfigureAwait.
            return this.baselineClient.IsFailedCustomBaselineExistAsync();
        }

        /// <summary>
        /// Marks baselines waiting for a reboot as succeeded, and those waiting for a logout, which
        /// a reboot also ends.
        /// </summary>
        public Task UpdatePendingRebootBaselinesAsync()
        {
            // Both checks are on, and the source tag is the enum member's name as a string.
            return this.baselineClient.UpdatePendingRebootAndLogoutToSuccessAsync(Process.GetCurrentProcess().ProcessName, checkReboot: true, checkLogout: true, baselineProcessSource: BaselineSampleSource.ApplyBaselinesPendingReboot.ToString());
        }    

        public Task UpdatePendingLogoutBaselinesAsync()
        {
            // Only the logout check is on, because a logout does not end a pending reboot.
            return this.baselineClient.UpdatePendingRebootAndLogoutToSuccessAsync(Process.GetCurrentProcess().ProcessName, checkReboot: false, checkLogout: true, baselineProcessSource: BaselineSampleSource.ApplyBaselinesPendingLogout.ToString());
        }    
    }
}
