/*
 * Schedules every injected external app installer with the timer once the agent's WMI event
 * arrives, then queues one extra DEEM check. For each installer, it asks for the recurrence and
 * interval and subscribes BaseInstallAsync under the installer's event key, starting one second
 * from now. It also remembers the last installer that is a DeemInstaller. Any exception while
 * scheduling is logged and swallowed, so installers after a failing one are left unscheduled.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.TimerThread;
using VELVEREN.Win32.TaskScheduler.ExternalApps.Apps;
using VELVEREN.Win32.TaskScheduler.ExternalApps.Apps.Deem;
using VELVEREN.Win32.Utilities;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.TaskScheduler.ExternalApps
{
    /// <inheritdoc />
    public class ExternalAppsScheduler : Win32AgentEventSubscriberBase
    {
        private readonly ITimerTask timerTask;

        private readonly IEnumerable<BaseExternalAppInstaller> installers;

        private readonly ILogger<ExternalAppsScheduler> logger;

        /// <inheritdoc />
        public ExternalAppsScheduler(
            IWin32TaskScheduler taskScheduler,
            ITimerTask timerTask,
            IEnumerable<BaseExternalAppInstaller> installers,
            ILogger<ExternalAppsScheduler> logger)
            : base(taskScheduler)
        {
            Enforce.NotNull(timerTask, nameof(timerTask));
            Enforce.NotNull(installers, nameof(installers));
            Enforce.NotNull(logger, nameof(logger));

            this.timerTask = timerTask;
            this.installers = installers;
            this.logger = logger;
        }

        /// <inheritdoc />
        protected override async Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            try
            {
                // Only WmiEvent counts as the startup trigger; every other event returns without
                // scheduling anything.
                const Win32AgentEvent StartupEvent = Win32AgentEvent.WmiEvent;

                if (agentContext.Event != StartupEvent)
                {
                    return;
                }

                DeemInstaller deemInstaller = null;
                foreach (var installer in this.installers)
                {
                    this.logger.LogDebug("Scheduling {installer}", installer.GetType().Name);

                    // Each installer is awaited in turn, so a slow GetRecurrenceIntervalAsync
                    // delays scheduling of the installers after it.
                    var (recurrence, interval) = await installer.GetRecurrenceIntervalAsync().ConfigureAwait(false);

                    // The timer calls BaseInstallAsync rather than InstallAsync, so scheduled runs
                    // of all installers pass through the shared semaphore and do not overlap.
                    this.timerTask.SubscribeAsyncFromTime(
                        installer.EventKey,
                        DateTimeOffset.UtcNow.AddSeconds(1),
                        interval,
                        recurrence,
                        () => installer.BaseInstallAsync());

                    // If several installers are DeemInstaller instances, the last one in
                    // enumeration order is kept.
                    if (installer is DeemInstaller deemInstallerFromInstaller)
                    {
                        deemInstaller = deemInstallerFromInstaller;
                    }
                }

                if (deemInstaller != null)
                {
                    const int deemReCheckDelay = 600;
                    this.logger.LogInformation("Scheduling additional one-time DEEM check after {Delay} seconds", deemReCheckDelay);
                    // Interval 0 with Recurrence.Once runs the DEEM install a single time, 600
                    // seconds (ten minutes) after scheduling, under the DeemOnAgentUpdate key.
                    this.timerTask.SubscribeAsyncFromTime(
                        EventKey.DeemOnAgentUpdate,
                        DateTimeOffset.UtcNow.AddSeconds(deemReCheckDelay),
                        0,
                        Recurrence.Once,
                        () => deemInstaller.BaseInstallAsync());
                }
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Exception while scheduling External App Installs");
            }
        }
    }
}
