/*
 * Reassigns a device that is in Device staging mode, and whose enrollment user is not yet
 * identified, to the current user. Agent events do one of three things: start a polling loop,
 * schedule timer jobs, or queue EnrollmentUserChange jobs in the event manager. Those queued jobs
 * are the hand-off point: the monitor loop picks up due jobs every 10 seconds and runs
 * ProcessReassignmentAsync under a single-entry lock. Each attempt pauses the upgrade thread
 * through the scheduler's ContinueUpgradeEvent and restores it afterwards, records the outcome in
 * a shared success flag and raises ReassignmentComplete. Timer callbacks keep queuing retry jobs
 * and sending login toasts.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.Notification;
using VELVEREN.Win32.Agent.Entity.TimerThread;
using VELVEREN.Win32.ProjectResources;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Helper;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.EventManager;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Common;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Reassignment.UserReassignment;

namespace EvviNo.Hub.Win32Agent.Reassignment
{
    public class ReassignmentHandler : IHandleReassignment
    {
        /// <summary>
        /// Single-entry semaphore, so only one ProcessReassignmentAsync run makes an attempt at a
        /// time when calls overlap.
        /// </summary>
        private readonly SemaphoreSlim sessionLock = new SemaphoreSlim(1, 1);
        private readonly IUserReassignmentManager userReassignmentManager;
        private readonly IUnifiedHelper unifiedHelper;
        private readonly IUnifiedHandler unifiedHandler;
        private readonly IIpcHelper ipcHelper;
        private readonly ITimerTask timerTask;
        private readonly IHelper helper;
        private readonly IEventManager eventManager;
        private readonly ILogger<ReassignmentHandler> logger;
        private readonly IDeviceReassignmentUtility deviceReassignmentUtility;
        /// <summary>
        /// Holds the monitor loop started at enrolled startup. It starts as a completed task and is
        /// assigned rather than awaited, so the event handler returns while the loop keeps polling.
        /// </summary>
        private Task reassignmentTask = Task.CompletedTask;
        /// <summary>
        /// Shared outcome flag. ProcessReassignmentAsync and SetReassignmentSuccessful write it,
        /// and the monitor loop reads it to decide whether to stop. A cool-off job that returns
        /// early leaves the previous value in place.
        /// </summary>
        private bool isReassignmentSuccessful;

        /// <summary>
        /// Raised with the outcome after each attempt made for a staging user found on the server,
        /// whether the attempt succeeded or failed.
        /// </summary>
        public event Action<bool> ReassignmentComplete;

        public IReassignmentHelper ReassignmentHelper { get; }

        public ReassignmentHandler(
            IUserReassignmentManager userReassignmentManager,
            IReassignmentHelper reassignmentHelper,
            IUnifiedHelper unifiedHelper,
            IUnifiedHandler unifiedHandler,
            IIpcHelper ipcHelper,
            ITimerTask timerTask,
            IHelper helper,
            IEventManager eventManager,
            IDeviceReassignmentUtility deviceReassignmentUtility,
            ILogger<ReassignmentHandler> logger)
        {
            Enforce.NotNull(userReassignmentManager, nameof(userReassignmentManager));
            Enforce.NotNull(reassignmentHelper, nameof(reassignmentHelper));
            Enforce.NotNull(unifiedHelper, nameof(unifiedHelper));
            Enforce.NotNull(unifiedHandler, nameof(unifiedHandler));
            Enforce.NotNull(ipcHelper, nameof(ipcHelper));
            Enforce.NotNull(timerTask, nameof(timerTask));
            Enforce.NotNull(helper, nameof(helper));
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(eventManager, nameof(eventManager));
            Enforce.NotNull(deviceReassignmentUtility, nameof(deviceReassignmentUtility));

            this.userReassignmentManager = userReassignmentManager;
            ReassignmentHelper = reassignmentHelper;
            this.unifiedHelper = unifiedHelper;
            this.unifiedHandler = unifiedHandler;
            this.ipcHelper = ipcHelper;
            this.timerTask = timerTask;
            this.helper = helper;
            this.eventManager = eventManager;
            this.logger = logger;
            this.deviceReassignmentUtility = deviceReassignmentUtility;
        }

        public async Task OnWin32AgentEventAsync(
            IWin32TaskScheduler taskScheduler,
            Win32AgentContext agentContext,
            CancellationToken cancellation)
        {
            var isReassignmentPaused = await deviceReassignmentUtility.GetReassignmentPausedStatusAsync().ConfigureAwait(false);
            logger.LogWarning("Is Reassignment paused: {isReassignmentPaused}", isReassignmentPaused);
            // With multi-user enabled, this handler does nothing unless reassignment is paused.
            // ReassignDeviceToCurrentUserAsync applies the same gate, so both entry points agree
            // on when this reassignment path runs.
            if (await deviceReassignmentUtility.MultiUserEnabledAsync().ConfigureAwait(false)
                      && !isReassignmentPaused)
            {
                return;
            }

            switch (agentContext.Event)
            {
                case Win32AgentEvent.Initialize_EnrolledStartup:
                    // Fully enrolled here means Windows 10 behaviour plus Device staging mode.
                    // Only then, and only while no enrollment user is identified, is the polling
                    // loop started.
                    var isDeviceFullyEnrolled = agentContext.AgentBehaviour.IsWindows10Behavior() && await unifiedHelper.GetStagingModeAsync().ConfigureAwait(false) == EnrollmentStagingMode.Device;
                    if (isDeviceFullyEnrolled && await unifiedHelper.IsEnrollmentUserIdentifiedAsync().ConfigureAwait(false) == false)
                    {
                        reassignmentTask = ReassignmentMonitorAsync(taskScheduler, cancellation);
                    }

                    break;

                case Win32AgentEvent.Reassignment:
                    // A Reassignment event only schedules the daily retry and toast timers; the
                    // actual attempts happen later through queued jobs.
                    await SubscribeReassignmentSchedulerAsync().ConfigureAwait(false);
                    break;

                case Win32AgentEvent.UserReassignmentCancellation:
                    logger.LogInformation("Sending ClearReassignmentNotification");
                    // Cancellation sends a LocalIpc request and queues an
                    // EnrollmentUserChangeEvent job due immediately, if the device still
                    // qualifies. It then launches the command processor without a window.
                    await ipcHelper.DelegateToIpcAsync(new IpcEntity { IpcTypes = IpcTypes.LocalIpc }).ConfigureAwait(false);
                    await AddReassignmentJobToEventManagerAsync(EventType.EnrollmentUserChangeEvent).ConfigureAwait(false);
                    logger.LogInformation("Starting AWCommandProcessor");
                    helper.StartProcessHidden(helper.GetCommandProcesserPath());
                    break;
            }
        }

        public async Task<bool> ReassignDeviceToCurrentUserAsync()
        {
            // Calls the manager only when the multi-user feature is off or reassignment is paused.
            // Otherwise it returns false without calling it, and ProcessReassignmentAsync then
            // records that as a failed attempt.
            var isMultiUserEnabled = await deviceReassignmentUtility.MultiUserEnabledAsync().ConfigureAwait(false);
            logger.LogWarning("Is Multi-user feature enabled: {isMultiUserEnabled}", isMultiUserEnabled);

            var isReassignmentPaused = await deviceReassignmentUtility.GetReassignmentPausedStatusAsync().ConfigureAwait(false);
            logger.LogWarning("Is Reassignment paused: {isReassignmentPaused}", isReassignmentPaused);

            if (!isMultiUserEnabled || isReassignmentPaused)
            {
                return await userReassignmentManager.ReassignDeviceToCurrentUserAsync().ConfigureAwait(false);
            }

            return false;
        }

        /// <summary>
        /// The monitor loop reads this flag after each processed job. ProcessReassignmentAsync
        /// overwrites it whenever it makes an attempt.
        /// </summary>
        public void SetReassignmentSuccessful(bool success)
        {
            isReassignmentSuccessful = success;
        }

        public async Task ReassignmentMonitorAsync(IWin32TaskScheduler taskScheduler, CancellationToken cancellation)
        {
            try
            {
                // Polls every 10 seconds until cancelled or successful. Cancellation during the
                // delay throws; the catch logs the exception, which also ends the loop.
                while (!cancellation.IsCancellationRequested)
                {
                    // Takes the first EnrollmentUserChange job whose execution time has already
                    // passed, so a job scheduled 45 minutes ahead is ignored until then.
                    var reassignmentEvent = eventManager.GetAllJobFromEventManger().FirstOrDefault(list => list.JobType == JobType.EnrollmentUserChange && DateTime.Compare(list.ExecutionTime, DateTime.Now) < 0);

                    if (reassignmentEvent != null)
                    {
                        await ProcessReassignmentAsync(taskScheduler, reassignmentEvent.EventType).ConfigureAwait(false);
                        // On success every EnrollmentUserChange job is dropped, so no queued retry
                        // runs reassignment again, and the loop stops.
                        if (isReassignmentSuccessful)
                        {
                            eventManager.RemoveAllJobsFromEventManager(JobType.EnrollmentUserChange);
                            return;
                        }
                        else if (reassignmentEvent.EventType == EventType.NetworkChange)
                        {
                            // A failed network-change attempt clears the silent-only mark set for
                            // it in ProcessReassignmentAsync and queues a cool-off job 45 minutes
                            // out. For example, a failure at 10:00 queues NetworkChangeCoolOff for
                            // 10:45.
                            ReassignmentHelper.IsOnlySilentAttempt = false;
                            logger.LogInformation("User Reassignment Network Change CoolOff time: {DateTime}", DateTime.Now.AddMinutes(45));
                            await AddReassignmentJobToEventManagerAsync(EventType.NetworkChangeCoolOff, DateTime.Now.AddMinutes(45)).ConfigureAwait(false);
                        }

                        // After a failure the handled event type is removed, so the next poll does
                        // not retry the same job. Further attempts depend on new jobs being
                        // queued.
                        eventManager.RemoveEventFromEventManager(JobType.EnrollmentUserChange, reassignmentEvent.EventType, "");
                    }

                    await Task.Delay(10 * 1000, cancellation).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to process reassignment");
            }
        }

        /// <summary>
        /// Runs one attempt for a dequeued job's event type. NetworkChangeCoolOff jobs are markers
        /// only: they return at once without taking the lock or changing the flag.
        /// </summary>
        private async Task ProcessReassignmentAsync(IWin32TaskScheduler taskScheduler, EventType eventType)
        {
            logger.LogInformation("Processing user reassignment for event type {eventType}", eventType.ToString());
            if (eventType == EventType.NetworkChangeCoolOff)
            {
                return;
            }

            bool upgradeStopped = false;
            // The wait sits outside the try. A cancelled wait therefore throws to the monitor
            // loop's catch without reaching the finally, which would release a lock that was never
            // taken.
            await sessionLock.WaitAsync(taskScheduler.Cancellation).ConfigureAwait(false);

            try
            {
                var agentType = await unifiedHandler.GetAgentBehaviourTypeAsync().ConfigureAwait(false);
                var isWin10FullyEnrolled = agentType.IsWindows10Behavior() &&
                    await unifiedHelper.GetStagingModeAsync().ConfigureAwait(false) == EnrollmentStagingMode.Device;

                // Qualification is re-read at processing time rather than trusted from when the
                // job was queued.
                if (isWin10FullyEnrolled && await unifiedHelper.IsEnrollmentUserIdentifiedAsync().ConfigureAwait(false) == false)
                {
                    if (await ReassignmentHelper.IsStagingUserOnTheServerAsync().ConfigureAwait(false))
                    {
                        if (eventType == EventType.NetworkChange)
                        {
                            // Network-change attempts are marked silent-only on the helper; the
                            // monitor loop clears the mark if the attempt fails.
                            ReassignmentHelper.IsOnlySilentAttempt = true;
                        }

                        // upgradeStopped keeps Reset's result, so the finally sets the upgrade
                        // event again only when this call reset it.
                        upgradeStopped = taskScheduler.ContinueUpgradeEvent.Reset();
                        if (upgradeStopped)
                        {
                            logger.LogInformation("Blocking Upgrade thread");
                        }

                        isReassignmentSuccessful = await ReassignDeviceToCurrentUserAsync().ConfigureAwait(false);

                        logger.LogInformation("Is reassignment successful:{isReassignmentSuccessful}", isReassignmentSuccessful);
                        if (!isReassignmentSuccessful)
                        {
                            logger.LogError("Failed to reassign device.");
                        }

                        ReassignmentComplete?.Invoke(isReassignmentSuccessful);
                    }

                    // The IPC check runs for every qualifying device, including when the staging
                    // user is not on the server and no attempt was made.
                    await ipcHelper.CheckAndStartIpcAsync().ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to perform reassignment");
            }
            finally
            {
                // The lock is released first, then the upgrade thread is let go. An exception
                // during the attempt is logged above and still reaches this cleanup.
                sessionLock.Release();
                if (upgradeStopped)
                {
                    logger.LogInformation("Setting event to continue upgrade");
                    taskScheduler.ContinueUpgradeEvent.Set();
                }
            }
        }

        /// <summary>
        /// Queues an EnrollmentUserChange job only for a Windows 10, Device-staged device with no
        /// identified user. A null time means now, so the job becomes due on the monitor's next
        /// 10-second poll; otherwise it waits until the given time.
        /// </summary>
        public async Task AddReassignmentJobToEventManagerAsync(EventType eventType, DateTime? dateTime = null)
        {
            var agentBehaviourType = (await unifiedHandler.GetAgentBehaviourTypeAsync().ConfigureAwait(false)).IsWindows10Behavior();
            var stagingMode = await unifiedHelper.GetStagingModeAsync().ConfigureAwait(false);
            var isEnrollmentUserIdentified = await unifiedHelper.IsEnrollmentUserIdentifiedAsync().ConfigureAwait(false);
            logger.LogInformation("Agent Behaviour Type: {agentBehaviourType}, Staging Mode: {stagingMode}, Is Enrollment User Identified: {isEnrollmentUserIdentified}", agentBehaviourType, stagingMode, isEnrollmentUserIdentified);

            if (agentBehaviourType && stagingMode == EnrollmentStagingMode.Device && !isEnrollmentUserIdentified)
            {
                var executionTime = dateTime ?? DateTime.Now;
                eventManager.InsertJobToEventManager(JobType.EnrollmentUserChange, eventType, executionTime);
                logger.LogInformation("Added reassignment job to event manager {eventType}", eventType);
            }
            else
            {
                logger.LogInformation("Not adding reassignment job to event manager as legacy reassignment is completed.");
            }
        }

        /// <summary>
        /// Daily timer callback: sends a LocalIpc request and queues a ReassignmentCoolOff job due
        /// now. Unlike NetworkChangeCoolOff, ProcessReassignmentAsync treats this type as a real
        /// attempt.
        /// </summary>
        public async Task AttemptReassignmentAsync()
        {
            await ipcHelper.DelegateToIpcAsync(new IpcEntity { IpcTypes = IpcTypes.LocalIpc }).ConfigureAwait(false);
            await AddReassignmentJobToEventManagerAsync(EventType.ReassignmentCoolOff).ConfigureAwait(false);
        }

        public async Task SubscribeReassignmentSchedulerAsync()
        {
            try
            {
                if (await unifiedHelper.GetStagingModeAsync().ConfigureAwait(false) == EnrollmentStagingMode.Device &&
                    await unifiedHelper.IsEnrollmentUserIdentifiedAsync().ConfigureAwait(false) == false)
                {
                    var dateOfReassignmentAttempt = await ReassignmentHelper.TryGetInitialReassignmentAttemptDateTimeStampAsync().ConfigureAwait(false);
                    // Without a recorded first attempt there is no anchor for the daily schedule,
                    // so nothing is subscribed.
                    if (dateOfReassignmentAttempt == null)
                    {
                        return;
                    }

                    var reassignmentTime = await ReassignmentHelper.TryGetInitialReassignmentAttemptDateTimeStampAsync().ConfigureAwait(false);
                    // Days counts whole days only. Example: a first attempt on Monday at 09:00
                    // UTC, checked on Wednesday at 21:00 UTC, gives 2 days 12 hours, so 2. The
                    // daily job then starts at the attempt time plus 3 days, Thursday 09:00
                    // converted to local time, keeping the attempt's time of day.
                    var numberOfDaysSinceReassignmentAttempt = (DateTime.UtcNow - reassignmentTime).GetValueOrDefault().Days;

                    logger.LogInformation("Number of days since Reassignment has been attempted : {numberOfDaysSinceReassignmentAttempt}",
                        numberOfDaysSinceReassignmentAttempt);

                    timerTask.SubscribeAsyncFromTime(EventKey.ReassignmentEventJob,
                        reassignmentTime.GetValueOrDefault().ToLocalTime().AddDays(numberOfDaysSinceReassignmentAttempt + 1),
                        1,
                        Recurrence.Daily,
                        AttemptReassignmentAsync);

                    // The login toast starts 900 seconds (15 minutes) from now and recurs under
                    // Recurrence.Minute with 900 as its interval argument.
                    timerTask.SubscribeAsyncFromTime(EventKey.UserReassignmentToastEvent,
                        DateTime.Now.AddSeconds(900),
                        900,
                        Recurrence.Minute,
                        AlertToastAsync);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to Subscribe to Reassignment Event");
            }
        }

        /// <summary>
        /// Removes both timer keys registered by SubscribeReassignmentSchedulerAsync; a failure is
        /// logged, not rethrown.
        /// </summary>
        public void UnsubscribeReassignmentToastScheduler()
        {
            try
            {
                timerTask.UnsubscribeAllEvents(EventKey.UserReassignmentToastEvent);
                timerTask.UnsubscribeAllEvents(EventKey.ReassignmentEventJob);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to unsubscribe to Reassignment Toast notification.");
            }
        }

        private async Task AlertToastAsync()
        {
            try
            {
                // Once the user is identified the toast is skipped, but the timer keeps calling
                // this method; removing the timer is left to
                // UnsubscribeReassignmentToastScheduler.
                if (await ReassignmentHelper.IsEnrollmentUserIdentifiedAsync().ConfigureAwait(false))
                {
                    return;
                }

                GlobalizationResource globalizationResource = new GlobalizationResource();
                // The toast uses localized resource strings, is marked persistent, and is handed
                // over as a Notification IPC request rather than shown by this process.
                await ipcHelper.DelegateToIpcAsync(
                    new IpcEntity
                    {
                        IpcTypes = IpcTypes.Notification,
                        RequestObject = new Toast
                        {
                            Header = globalizationResource.GetString("LanvarenLoginFailed"),
                            Text = globalizationResource.GetString("ClickHereToLogin"),
                            IsPersistenceRequired = true,
                            ApplicationId = "com.lanvaren.windowsprotectionagent"
                        }
                    }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(AlertToastAsync));
            }
        }
    }
}
