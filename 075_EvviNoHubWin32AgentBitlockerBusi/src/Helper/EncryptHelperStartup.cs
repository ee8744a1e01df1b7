/*
 * Routes agent lifecycle events to the BitLocker helpers through the base subscriber, which is
 * built on the task scheduler. Monitor-check events push any pending sample, polling-start events
 * reset the pending sample counter, and the startup-completed event runs a one-time sequence of
 * subscriptions. Any other event is ignored.
 */
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Helper
{
    using Managers.Encrypt;

    public class EncryptHelperStartup : Win32AgentEventSubscriberBase
    {
        private readonly IEncryptHelper encryptHelper;

        private readonly IEncryptionNotificationHelper encryptionNotificationHelper;

        private readonly ISurkManager surkManager;

        private readonly ITimerTask timerTask;

        private readonly ILogger<EncryptHelperStartup> logger;

        public EncryptHelperStartup(IEncryptHelper encryptHelper,
            IEncryptionNotificationHelper encryptionNotificationHelper,
            ISurkManager surkManager,
            ITimerTask timerTask,
            IWin32TaskScheduler taskScheduler,
            ILogger<EncryptHelperStartup> logger) : base(taskScheduler)
        {
            this.encryptHelper = encryptHelper;
            this.encryptionNotificationHelper = encryptionNotificationHelper;
            this.surkManager = surkManager;
            this.timerTask = timerTask;
            this.logger = logger;
        }

        /// <summary>
        /// In the startup branch the event-log monitor is attached first, and the volume unlock
        /// reader is awaited before the recovery key rotation and profile checks are started.
        /// </summary>
        protected override async Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            switch (agentContext.Event)
            {
                case Win32AgentEvent.DeviceMonitorChecks:
                    await this.surkManager.SendPendingSampleAsync().ConfigureAwait(false);
                    break;
                case Win32AgentEvent.CamstoreDevicePollingStarted:
                    this.surkManager.ResetPendingSampleCounter();
                    break;
                case Win32AgentEvent.StartupTaskCompleted:
                    this.logger.LogDebug("Executing Startup Tasks.");

                    this.encryptionNotificationHelper.MonitorEncryptionStatusChangedEvent();

                    await surkManager.VolumeUnlockEventReaderAsync().ConfigureAwait(false);

                    // The returned task is not awaited, so the branch moves on while this check
                    // runs with the 24-hour span it was given. The profile check below is handled
                    // the same way, so the completion log can appear before either one finishes.
                    surkManager.CheckAndSubscribeToSurkAsync(TimeSpan.FromHours(24)).ConfigureAwait(false);

                    // Check if bitlocker profile exists
                    encryptHelper.CheckIfBitlockerProfileExistsAndSubscribeAsync(timerTask).ConfigureAwait(false);

                    this.logger.LogDebug("Completed Startup Tasks.");
                    break;
            }
        }
    }
}
