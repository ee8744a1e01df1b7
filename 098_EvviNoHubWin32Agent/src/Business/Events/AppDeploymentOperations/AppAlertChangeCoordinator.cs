/*
 * Queues app alerts keyed by product code and schedules one-shot timer runs that process them.
 * Both enqueue methods store the newest value for a product code, replacing any earlier entry, and
 * then call ScheduleAlertProcessing. If the "SendAppAlertWithoutBatching" override is on, every
 * enqueue schedules processing immediately. Otherwise one run is scheduled a minute ahead, and the
 * processor's subscribed flag stops further scheduling, so alerts arriving in that minute are
 * handled in the same batch.
 */
using System;
using System.Threading.Tasks;

using VELVEREN.Win32.Agent.Entity.TimerThread;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.OverrideConfig;

using EvviNo.Hub.Common.Extensions;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppListSample;

namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations
{
    public class AppAlertChangeCoordinator : IAppAlertChangeCoordinator
    {
        private readonly IAppAlertProcessor appAlertProcessor;

        private readonly IOverrideConfig configOverride;

        private readonly ITimerTask timerTask;

        public AppAlertChangeCoordinator(
            IAppAlertProcessor appAlertProcessor,
            IOverrideConfig configOverride,
            ITimerTask timerTask)
        {
            this.appAlertProcessor = appAlertProcessor;
            this.configOverride = configOverride;
            this.timerTask = timerTask;
        }

        public async Task EnqueueDeploymentOperationAlertAsync(DeploymentOperation data)
        {
            // The update lambda ignores the old value, so a second alert for the same product code
            // replaces the first and only the latest one is processed.
            await appAlertProcessor.AddorUpdateAppAlertData(
                    data.ProductCode,
                    data,
                    (key, oldValue) => data)
                .ConfigureAwait(false);
            ScheduleAlertProcessing();
        }

        public async Task EnqueueApplicationDataAlertAsync(ApplicationData data)
        {
            await appAlertProcessor.AddorUpdateAppAlertData(
                    data.ProductCode,
                    data,
                    (key, oldValue) => data)
                .ConfigureAwait(false);
            ScheduleAlertProcessing();
        }

        private void ScheduleAlertProcessing()
        {
            // When the override is absent it defaults to false, which selects the batched path
            // below.
            if (configOverride.GetValue("SendAppAlertWithoutBatching", false))
            {
                timerTask.SubscribeAsyncFromTime(
                    EventKey.DeployAppLock,
                    DateTime.Now,
                    0,
                    Recurrence.Once,
                    appAlertProcessor.ProcessAlertDataAsync);
                return;
            }

            // The flag is held on the shared processor, not here, and nothing in this file clears
            // it; a later enqueue schedules again only once the processor resets it.
            if (!appAlertProcessor.IsSubscribedToAlertEvent)
            {
                timerTask.SubscribeAsyncFromTime(
                    EventKey.DeployAppLock,
                    DateTime.Now.AddMinutes(1),
                    0,
                    Recurrence.Once,
                    appAlertProcessor.ProcessAlertDataAsync);
                appAlertProcessor.IsSubscribedToAlertEvent = true;
            }
        }
    }
}
