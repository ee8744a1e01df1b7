/*
 * Starts one background run of the in-progress workflow sync and lets it be stopped. ScheduleAsync
 * checks the shared handle field, takes a semaphore, checks again, loads the device settings, and
 * subscribes to the sync task turned into an observable. The subscription is stored in that field,
 * so later calls only log that a sync is already scheduled. The field is cleared when the task
 * fails or completes, or when UnscheduleAsync disposes it, and then the next ScheduleAsync can
 * start a new run.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;

namespace EvviNo.Hub.Win32Agent.Workflow.Scheduler
{
    public class InProgressWorkflowScheduler : IWorkflowSchedular
    {
        private readonly ISyncWorkflow syncWorkflow;
        private readonly IDeviceSettingsProvider deviceSettingsProvider;
        private readonly ILogger<InProgressWorkflowScheduler> logger;
        /// <summary>
        /// Non-null while a sync run is being set up or is running; the error and completion
        /// callbacks and UnscheduleAsync all reset it to null.
        /// </summary>
        private IDisposable backgroundWorkflowSyncInProgressHandler;
        /// <summary>
        /// An initial count of one makes this act as a mutex that can be awaited, which a plain
        /// lock statement cannot.
        /// </summary>
        private readonly SemaphoreSlim backgroundWorkflowSyncLock = new SemaphoreSlim(1);

        public InProgressWorkflowScheduler(ISyncWorkflow syncWorkflow,
            IDeviceSettingsProvider deviceSettingsProvider,
            ILogger<InProgressWorkflowScheduler> logger)
        {
            this.syncWorkflow = syncWorkflow;
            this.deviceSettingsProvider = deviceSettingsProvider;
            this.logger = logger;
        }

        public async Task ScheduleAsync(int schedulerIntervalInHours = 4)
        {
            // Unlocked fast check so callers skip the semaphore when a run is already scheduled.
            if (backgroundWorkflowSyncInProgressHandler == null)
            {
                // Gets lock so that only one background thread can wait at a time; for sync async method
                await backgroundWorkflowSyncLock.WaitAsync().ConfigureAwait(false);
                try
                {
                    // Second check inside the lock: two callers can both pass the first check, but
                    // only the first to get the lock starts a run; the second finds the field set
                    // and returns without logging.
                    if (backgroundWorkflowSyncInProgressHandler == null)
                    {
                        var deviceSettings = await deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);

                        // The handle is stored before Subscribe, so a callback that fires during
                        // Subscribe finds and clears it; SingleAssignmentDisposable disposes any
                        // value assigned after it has already been disposed.
                        var subscription = new SingleAssignmentDisposable();
                        backgroundWorkflowSyncInProgressHandler = subscription;
                        // A task turned into an observable emits its single result and then
                        // completes, or it raises the task's exception as an error.
                        subscription.Disposable = syncWorkflow.SyncWorkflowAsync(deviceSettings).ToObservable()
                           .Subscribe(
                               x =>
                               {
                                   logger.LogInformation("Re-Sync of In-Progress Workflow completed");
                               },
                               ex =>
                               {
                                   logger.LogError(ex, "Error occured while syncing background workflows");
                                   // Clearing after a failure lets a later ScheduleAsync start a
                                   // fresh run.
                                   backgroundWorkflowSyncInProgressHandler?.Dispose();
                                   backgroundWorkflowSyncInProgressHandler = null;
                               },
                               () =>
                               {
                                   backgroundWorkflowSyncInProgressHandler?.Dispose();
                                   backgroundWorkflowSyncInProgressHandler = null;
                               });
                    }
                }
                finally
                {
                    // Released in finally, so an exception from ProvideDeviceSettingsAsync does
                    // not leave the semaphore held and block every later call.
                    backgroundWorkflowSyncLock.Release();
                }
            }
            else
            {
                logger.LogInformation("In-progress workflows sync already scheduled");
            }
        }
        public Task UnscheduleAsync()
        {
            // Disposing only unsubscribes the callbacks; no cancellation token is passed to
            // SyncWorkflowAsync in this code. This method also does not take the semaphore.
            if (backgroundWorkflowSyncInProgressHandler != null)
            {
                backgroundWorkflowSyncInProgressHandler.Dispose();
                backgroundWorkflowSyncInProgressHandler = null;
            }
            return Task.CompletedTask;
        }
    }
}
