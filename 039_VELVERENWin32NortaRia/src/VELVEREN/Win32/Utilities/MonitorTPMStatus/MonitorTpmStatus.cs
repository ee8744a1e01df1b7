/*
 * Watches two conditions on timers and re-runs the local encryption compliance check when they
 * apply. CheckTPMStatusAsync tests whether the TPM is initialized. If it is not, the method
 * schedules itself every 60 seconds on the TpmMonitor event. Once it is, the method runs the
 * check, saves the MonitorTPMStatus setting as False and removes every TpmMonitor subscription.
 * CheckPendingUserInputAsync clears the BitlockerPending event and, while the
 * BitlockerPendingUserInput setting is true, subscribes a 300-second interval to
 * RunLocalEnforcementAsync, which keeps running the check until the setting turns false and then
 * unsubscribes itself.
 */
namespace VELVEREN.Win32.Utilities.MonitorTPMStatus
{
    using Core.Business;
    using Core.Model;
    using System;
    using VELVEREN.Win32.Agent.Entity.TimerThread;
    using Microsoft.Extensions.Logging;
    using VELVEREN.Win32.NortaRia.LocalEnforcement;
    using System.Threading.Tasks;

    /// <summary>
    /// A class that monitors the TPM initialization state, until it is initialized
    /// </summary>
    public class MonitorTpmStatus : IMonitorTPMStatus
    {
        /// <summary>
        /// _agentSettingBusiness.
        /// </summary>
        private readonly IAgentSettingBusiness agentSettingBusiness;

        /// <summary>
        /// localEnforcementHandler
        /// </summary>
        private readonly LocalEnforcementHandler localEnforcementHandler;

        /// <summary>
        /// logger
        /// </summary>
        private readonly ILogger<MonitorTpmStatus> logger;

        /// <summary>
        /// Id returned by the first TpmMonitor subscription. While it is nonzero, no further
        /// subscription is made, so repeated callbacks that find the TPM still uninitialized do not
        /// stack extra intervals.
        /// </summary>
        private int eventid;

        /// <summary>
        /// Initializes a new instance of the <see cref="MonitorTpmStatus" /> class.
        /// </summary>
        /// <param name="agentSettingBusiness">The agent setting business.</param>
        public MonitorTpmStatus(IAgentSettingBusiness agentSettingBusiness, LocalEnforcementHandler localEnforcementHandler, ILogger<MonitorTpmStatus> logger)
        {
            this.agentSettingBusiness = agentSettingBusiness;
            this.localEnforcementHandler = localEnforcementHandler;
            this.logger= logger;
        }

        /// <summary>
        /// Checks the TPM initialization status periodically and triggers local enforcement once it is initialized
        /// </summary>
        /// <param name="timerTask">The timer task.</param>
        public async Task CheckTPMStatusAsync(ITimerTask timerTask)
        {
            if (TPMUtility.IsTPMInitialized())
            {
                this.logger.LogInformation("TPM initialized triggering local enforcement");
                // The compliance check runs before the setting is saved and the timer is removed.
                // If it throws, MonitorTPMStatus is left unchanged and the TpmMonitor subscription
                // stays in place.
                await this.localEnforcementHandler.RunLocalPolicyComplianceCheckAsync("com.lanvaren.winrt.encryption").ConfigureAwait(false);
                this.logger.LogDebug("Changing value of MonitorTPMStatus flag to False as TPM no longer needs to be monitored");
                AgentSettingModel setting = new AgentSettingModel() { Key = "MonitorTPMStatus", Value = "False" };

                await agentSettingBusiness.SaveAgentSettingAsync(setting).ConfigureAwait(false);
                timerTask.UnsubscribeAllEvents(EventKey.TpmMonitor);
            }
            else
            {
                this.logger.LogDebug("TPM is not initialized");
                if (this.eventid == 0)
                {
                    // The first run is 60 seconds from now and then repeats every 60 seconds; the
                    // callback re-enters this same method with the same timer task.
                    this.eventid = timerTask.SubscribeAsyncFromTime(EventKey.TpmMonitor, DateTime.Now.AddSeconds(60), 60, Recurrence.Interval, () => this.CheckTPMStatusAsync(timerTask));
                }
            }
        }

        public async Task CheckPendingUserInputAsync(ITimerTask timerTask)
        {
            // Existing BitlockerPending subscriptions are removed first, so each call leaves at
            // most one such interval subscribed by this method.
            timerTask.UnsubscribeAllEvents(EventKey.BitlockerPending);
            if (await agentSettingBusiness.GetSettingAsync("BitlockerPendingUserInput", false).ConfigureAwait(false))
            {
                logger.LogDebug("Pending User input - subscribing to EventKey.BitlockerPendingUserInput");
                timerTask.SubscribeAsyncFromTime(EventKey.BitlockerPending, DateTime.Now.AddSeconds(300), 300, Recurrence.Interval, () => this.RunLocalEnforcementAsync(timerTask));
            }
        }

        private async Task RunLocalEnforcementAsync(ITimerTask timerTask)
        {
            // The setting is read on every tick, with false passed as the fallback, so the
            // interval stops itself once no user input is pending any more.
            if (await agentSettingBusiness.GetSettingAsync("BitlockerPendingUserInput", false).ConfigureAwait(false))
            {
                logger.LogInformation("Pending User input - triggering local enforcement");
                await this.localEnforcementHandler.RunLocalPolicyComplianceCheckAsync("com.lanvaren.winrt.encryption").ConfigureAwait(false);
            }
            else
            {
                logger.LogDebug("No pending User input - unsubscribing EventKey.BitlockerPendingUserInput");
                timerTask.UnsubscribeAllEvents(EventKey.BitlockerPending);
            }
        }
    }
}
