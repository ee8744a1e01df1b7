/*
 * Drives device reassignment for the logged-in user with timed retries and user alerts. Agent
 * events for logon, logoff, lock and network changes go through OnWin32AgentEventAsync, which
 * starts or cancels attempts. StartReassignmentAttemptsAsync caches the user SID, checks whether
 * reassignment is needed and sets up a fresh cancellation source, then launches AttemptAsync
 * without awaiting it. AttemptAsync runs one attempt under a single-slot semaphore and publishes
 * the outcome to the console. On failure it either schedules the next timed attempt through
 * HandleRetry or, for devices that are not domain joined, raises repeated toast alerts. The
 * counters, the cached user identity and the cancellation source are shared across these timer
 * callbacks.
 */
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.Notification;
using VELVEREN.Win32.Agent.Entity.Reassignment;
using VELVEREN.Win32.Agent.Entity.TimerThread;
using VELVEREN.Win32.ProjectResources;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.DeviceEventPublisherContract;
using VELVEREN.Win32.Utilities.DmScheduler;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.UserInfo;
using Core.Business;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Common;
using EvviNo.Hub.Common.Enums;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;
using EvviNo.Hub.Win32Agent.Reassignment.Workflow;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation
{
    /// <summary>
    /// To handle the device reassignment attempts.
    /// </summary>
    internal class DeviceReassignmentResilience : Win32AgentEventSubscriberBase, IReassignmentResilienceHandler
    {
        /// <summary>
        /// Delay between silent retries and before the first silent retry after a logon.
        /// </summary>
        private const int SilentRetryInterval = 2; // 2 minutes.

        /// <summary>
        /// Used twice: as the delay before the first scheduled toast and as the minutely recurrence
        /// period for later toasts.
        /// </summary>
        private const int ToastAlertRetryInterval = 2; // In minutes.

        /// <summary>
        /// SilentRetry attempts stop once the pre-incremented counter reaches this value, so a
        /// logon yields at most three silent retries followed by one Retry.
        /// </summary>
        private const int SilentRetryCount = 3;

        /// <summary>
        /// Toasts that also reschedule the timer; one more, final toast follows before the timer is
        /// removed.
        /// </summary>
        private const int ToastAlertCount = 2;

        /// <summary>
        /// Minimum gap between network-triggered starts; it is also the delay before the Retry
        /// attempt that follows a failed network-triggered attempt.
        /// </summary>
        private const int NetworkChangeCoolOff = 5; // In minutes.

        private readonly ILogger<DeviceReassignmentResilience> logger;

        private readonly IHelper helper;

        private readonly ITimerTask timerTask;

        private readonly IReassignmentHandler reassignmentHandler;

        private readonly IEvaluateReassignment evaluateReassignment;

        private readonly IDeviceEventsPublisherToConsole deviceEventsPublisherToConsole;

        private readonly IIpcHelperLite ipcHelperLite;

        private readonly IIpcHelper ipcHelper;

        private readonly IDomainAccountHelper domainAccountHelper;

        private readonly IUserProvider userProvider;

        private readonly IAgentSettingBusiness agentSettingBusiness;

        private readonly IWorkflowHelper workflowHelper;

        private readonly IDmScheduler dmScheduler;

        /// <summary>
        /// Starts at MinValue so the first network event is never held back by the cool-off; each
        /// NetworkChange start moves it five minutes ahead.
        /// </summary>
        private DateTime nextNetworkChangeAttempt = DateTime.MinValue;

        /// <summary>
        /// Reset only when a domain-joined device reports a logon, and incremented in HandleRetry
        /// for each SilentRetry.
        /// </summary>
        private int silentRetryAttempts = 0;

        /// <summary>
        /// Reset only when a non-domain-joined device reports a logon, and incremented on each
        /// toast callback.
        /// </summary>
        private int toastAlertAttempts = 0;

        /// <summary>
        /// Cleared by CancelReassignmentAttempts so that the next start looks the SID up again.
        /// </summary>
        private string currentUserSid = string.Empty;

        private string currentUserAccountName = string.Empty;

        /// <summary>
        /// Replaced on logon and network-change starts; its token is passed to the reassignment
        /// handler and checked before retries are scheduled.
        /// </summary>
        private CancellationTokenSource tokenSource = new CancellationTokenSource();

        /// <summary>
        /// Links the caller's token to the current tokenSource; it is disposed and replaced on
        /// every start that gets past the evaluation.
        /// </summary>
        private CancellationTokenRegistration tokenRegistration;

        /// <summary>
        /// Single slot, taken with a zero timeout in AttemptAsync, so a second attempt that
        /// overlaps a running one is dropped rather than queued.
        /// </summary>
        private readonly SemaphoreSlim semaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceReassignmentResilience"/> class.
        /// </summary>
        public DeviceReassignmentResilience(ILogger<DeviceReassignmentResilience> logger, IHelper helper, ITimerTask timerTask, IReassignmentHandler reassignmentHandler, IWin32TaskScheduler taskScheduler, IEvaluateReassignment evaluateReassignment, IDeviceEventsPublisherToConsole deviceEventsPublisherToConsole, IIpcHelperLite ipcHelperLite, IIpcHelper ipcHelper, IUserProvider userProvider, IDomainAccountHelper domainAccountHelper, IAgentSettingBusiness agentSettingBusiness, IWorkflowHelper workflowHelper, IDmScheduler dmScheduler)
            : base(taskScheduler)
        {
            this.logger = logger;
            this.helper = helper;
            this.timerTask = timerTask;
            this.reassignmentHandler = reassignmentHandler;
            this.evaluateReassignment = evaluateReassignment;
            this.deviceEventsPublisherToConsole = deviceEventsPublisherToConsole;
            this.ipcHelperLite = ipcHelperLite;
            this.ipcHelper = ipcHelper;
            this.userProvider = userProvider;
            this.domainAccountHelper = domainAccountHelper;
            this.agentSettingBusiness = agentSettingBusiness;
            this.workflowHelper = workflowHelper;
            this.dmScheduler = dmScheduler;
        }

        /// <inheritdoc/>
        public event Action OnComplete;

        /// <inheritdoc />
        public async Task StartReassignmentAttemptsAsync(Trigger trigger, CancellationToken token)
        {
            // Caching user sid & account name.
            await CacheUserSidAsync().ConfigureAwait(false);

            // Returning if reassignment is not required.
            if (!await evaluateReassignment.ReassignmentRequiredAsync(currentUserSid, currentUserAccountName, trigger).ConfigureAwait(false))
            {
                // Nothing has been scheduled or cancelled at this point, so any retry timers from
                // an earlier start stay in place.
                return;
            }

            try
            {
                // Only these triggers and NetworkChange get a new token source; SilentRetry and
                // Retry attempts come from the timer and go straight to AttemptAsync.
                if (trigger == Trigger.UserLogon || trigger == Trigger.AssignToLoggedInUser)
                {
                    // User login reported, create cancellation token for consecutive attempts and clean up the registered token.
                    tokenSource = new CancellationTokenSource();

                    // The domain-join check decides whether a failure leads to timed silent
                    // retries or to toast alerts.
                    if (domainAccountHelper.IsDeviceDomainJoined())
                    {
                        // Device is AD joined, reset the counter for silent retries.
                        silentRetryAttempts = 0;
                    }
                    else
                    {
                        // Device is Not domain AD joined, switch the message to "Lanvaren login failed" and do not retry.
                        toastAlertAttempts = 0;

                        // Should never be retried if account is local or AAD.
                        logger.LogDebug("setting trigger to NDJTriggered");
                        // Changing the trigger here sends the attempt down the toast path in
                        // AttemptAsync, which never calls HandleRetry.
                        trigger = Trigger.NDJTriggered;
                    }
                }
                else if (trigger == Trigger.NetworkChange)
                {
                    // Evaluate against cool off period.
                    tokenSource = new CancellationTokenSource();
                    // Recorded before the attempt runs, so any network event in the next five
                    // minutes is skipped, and a failed attempt schedules its Retry for this
                    // moment.
                    nextNetworkChangeAttempt = DateTime.UtcNow.AddMinutes(NetworkChangeCoolOff);
                }

                // Disposing the default registration on the first call does nothing; on later
                // calls it stops an earlier caller's token from cancelling the new source.
                tokenRegistration.Dispose();
                tokenRegistration = token.Register(() =>
                {
                    try
                    {
                        // Runs when the caller's token is cancelled and cancels whichever source
                        // tokenSource holds at that moment.
                        tokenSource.Cancel();
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Error while cancelling reassignment attempts.");
                    }
                });
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to Schedule retries for trigger {trigger}", trigger);
            }

            // Not awaited, so the event handler returns before the attempt finishes.
            AttemptAsync(trigger).Forget();
        }

        /// <inheritdoc />
        public void CancelReassignmentAttempts()
        {
            try
            {
                // Blanking the SID makes CacheUserSidAsync fetch a fresh identity on the next
                // start.
                currentUserSid = string.Empty;
                // Removes both the pending retry and the toast timer, so no scheduled attempt or
                // alert outlives the cancellation.
                timerTask.UnsubscribeAllEvents(EventKey.NDJRetry);
                timerTask.UnsubscribeAllEvents(EventKey.WorkStationJoinedDevicesAlert);

                // Also stops an in-flight ReassignDeviceAsync that is watching this token and
                // makes HandleRetry schedule nothing further.
                tokenSource.Cancel();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed while canceling up attempts.");
            }
        }

        /// <inheritdoc />
        public void HandleReassignmentComplete()
        {
            // Raised only from here; subscribers learn of completion when this method is called
            // from outside.
            OnComplete?.Invoke();
        }

        /// <inheritdoc />
        protected override async Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            logger.LogDebug("Received Event : {event}", agentContext.Event);
            using (logger.BeginLogFileScope("DeviceReassignment"))
            {
                switch (agentContext.Event)
                {
                    case Win32AgentEvent.SessionChange_Logon:
                    case Win32AgentEvent.OnLogOnRegisteredUserEvent:
                        // The returned value is discarded; the call is awaited before the logon
                        // attempt starts.
                        await userProvider.GetUserUuidAsync().ConfigureAwait(false);
                        await StartReassignmentAttemptsAsync(Trigger.UserLogon, TaskScheduler.Cancellation).ConfigureAwait(false);
                        break;
                    case Win32AgentEvent.SessionChange_Logoff:
                    case Win32AgentEvent.SessionChange_Lock:
                    case Win32AgentEvent.OnUserTerminateEvent:
                        // Each of these session events ends all pending attempts and alerts for
                        // the current user.
                        CancelReassignmentAttempts();
                        break;
                    case Win32AgentEvent.NetworkChange_InternetAvailable:
                        {
                            // Example: a network-triggered start at 10:00 sets the limit to 10:05,
                            // so an event at 10:03 is skipped and one at 10:06 goes through.
                            if (nextNetworkChangeAttempt > DateTime.UtcNow)
                            {
                                logger.LogDebug("Skipping device reassignment on network change within cool off period.");
                                break;
                            }

                            // Network recovery retries only domain-joined devices; other devices
                            // wait for the next logon.
                            if (domainAccountHelper.IsDeviceDomainJoined())
                            {
                                await StartReassignmentAttemptsAsync(Trigger.NetworkChange, TaskScheduler.Cancellation).ConfigureAwait(false);
                            }

                            break;
                        }
                }
            }
        }

        private async Task CacheUserSidAsync()
        {
            try
            {
                // The lookup happens only while the SID is blank, so the account name is refreshed
                // only together with the SID.
                if (string.IsNullOrWhiteSpace(currentUserSid))
                {
                    // Try to get user sid using process token.
                    var userSid = await helper.GetCurrentUserSidAsync().ConfigureAwait(false);
                    currentUserSid = userSid;

                    (_, currentUserAccountName) = helper.GetSidAndAccountNameUsingImpersonation();

                    // Blank values are logged but not treated as failures; the evaluation and the
                    // attempt still run with whatever was cached.
                    if (string.IsNullOrWhiteSpace(currentUserSid))
                    {
                        logger.LogError("Failed to get current user sid");
                    }

                    if (string.IsNullOrWhiteSpace(currentUserAccountName))
                    {
                        logger.LogError("Failed to get current user account name");
                    }
                }
            }
            catch (Exception ex)
            {
                // A thrown lookup leaves the fields as they were when the exception was thrown,
                // which can mean a SID without an account name.
                logger.LogError(ex, "Failed to get current user sid");
            }
        }

        private string GetLoggedInUserName()
        {
            // Returns an empty string when the lookup fails or throws, so the console message
            // still gets built, just without a name.
            var userName = string.Empty;

            try
            {
                userName = helper.GetCurrentUserName();

                if (string.IsNullOrWhiteSpace(userName))
                {
                    logger.LogError("Failed to get current loggedIn user name");
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occured while getting current loggedIn user name");
            }

            return userName;
        }

        private async Task AttemptAsync(Trigger trigger)
        {
            // Check if the execution is already in progress.
            if (!await semaphore.WaitAsync(TimeSpan.Zero).ConfigureAwait(false))
            {
                logger.LogDebug("Returning from StartReassignmentAttemptsAsync, as execution is in progress.");
                return;
            }

            try
            {
                // DM check-in is unscheduled before every attempt, including attempts that later
                // fail.
                await dmScheduler.UnScheduleDmCheckInAsync().ConfigureAwait(false);

                using (logger.BeginLogFileScope("DeviceReassignment"))
                {
                    logger.LogInformation("Starting Device Reassignment for trigger {trigger}", trigger);
                    var reassignmentFeatureContext = await evaluateReassignment.GetReassignmentFeatureFlagsContextAsync().ConfigureAwait(false);
                    // The cached SID is used as is, even if CancelReassignmentAttempts has blanked
                    // it since the start.
                    var reassignmentContext = new ReassignmentContext()
                    {
                        Trigger = trigger,
                        UserSid = currentUserSid,
                        MultiUserFeatureEnabled = reassignmentFeatureContext.IsMultiUserFeatureEnabled,
                        CorrelationId = CorrelationContext.Current,
                    };

                    // Passes the token of the source held right now, so a later cancel or a new
                    // start affects only attempts that read the token after that.
                    var reassignmentResult = await reassignmentHandler.ReassignDeviceAsync(reassignmentContext, tokenSource.Token).ConfigureAwait(false);

                    await PublishReassignmentEventsToConsoleAsync(reassignmentResult).ConfigureAwait(false);

                    // On success, CancelReassignmentAttempts clears the SID and timers before the
                    // workflow refresh and the IPC message.
                    if (reassignmentResult.IsSuccess)
                    {
                        // Reassignment has been successfully.
                        CancelReassignmentAttempts();

                        // Refreshing workflow context since workflow status key should be cleared on device reassignment.
                        await workflowHelper.RefreshWorkflowStatusAsync().ConfigureAwait(false);

                        // sending IPC to restart business thread.
                        logger.LogDebug("Sending IPC Call for reset Business Threads");
                        // Sent without awaiting and with no cancellation token, so it is not tied
                        // to the source that was cancelled just above.
                        ipcHelperLite.SendIpcMessageAsync<IpcResponse>("TaskSchedulerIpcProcessor", new IpcEntity() { IpcTypes = IpcTypes.AndroidManagement }, CancellationToken.None).Forget();
                        return;
                    }

                    if (trigger == Trigger.NDJTriggered)
                    {
                        // If attempts were cancelled, this throws out of AttemptAsync; the finally
                        // block still releases the semaphore.
                        tokenSource.Token.ThrowIfCancellationRequested();

                        // A paused reassignment ends the toast flow before any alert is shown.
                        if (await evaluateReassignment.CheckIfReassignmentPausedAsync().ConfigureAwait(false))
                        {
                            logger.LogError("No more device re-assignment attempts as device re-assignment is paused.");
                            CancelReassignmentAttempts();
                            return;
                        }

                        // Begin Device Ndj Flow.
                        logger.LogDebug("Creating a ToastNotification For WorkStation Joined Devices");
                        await CreateToastNotificationTimerForWorkStationJoinedDevicesAsync().ConfigureAwait(false);
                        return;
                    }

                    // Reached for every failed trigger except NDJTriggered; HandleRetry decides
                    // whether anything further is scheduled.
                    HandleRetry(trigger);
                }
            }
            finally
            {
                logger.LogDebug("Releasing the semaphore");
                // Released on every path, including the early returns and exceptions above, so the
                // next timer callback can enter.
                semaphore.Release();
            }
        }

        private async Task PublishReassignmentEventsToConsoleAsync(ReassignmentResult reassignmentResult)
        {
            // Returns without publishing when there is no event message, even for a successful
            // result.
            if (reassignmentResult.EventData == null || string.IsNullOrWhiteSpace(reassignmentResult.EventData.EventMessageToPublish))
            {
                return;
            }

            try
            {
                DeviceEventTypes eventType;
                string message;
                var loggedInUserName = GetLoggedInUserName();

                if (reassignmentResult.IsSuccess)
                {
                    eventType = DeviceEventTypes.Workspace1UemDeviceReassignmentInformational;
                    // Success always reports error code 0, producing for example
                    // "ErrorCode::0##EventMessage::Device has been successfully reassigned to user
                    // with userName: " followed by the name.
                    message = $"ErrorCode::{0}##EventMessage::{"Device has been successfully reassigned to user with userName: " + loggedInUserName}";
                }
                else
                {
                    var eventData = reassignmentResult.EventData;

                    // A generic Attempt event type is published as the Error type; any other type
                    // the handler set is passed through unchanged.
                    eventType = reassignmentResult.EventData.EventType == DeviceEventTypes.Workspace1UemDeviceReassignmentAttempt ? DeviceEventTypes.Workspace1UemDeviceReassignmentError : reassignmentResult.EventData.EventType;
                    var errorMessage = $"Device reassignment failed. Current loggedIn userName: {loggedInUserName}. Failure Reason: {eventData.EventMessageToPublish}.";
                    // Failures use the same ErrorCode::…##EventMessage::… layout as success, with
                    // the handler's error code and message.
                    message = $"ErrorCode::{eventData.ErrorCode}##EventMessage::{errorMessage}";
                }

                await deviceEventsPublisherToConsole.PublishEventAsync(eventType, message).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occured while publishing the reassignment event.");
            }
        }

        private void HandleRetry(Trigger trigger)
        {
            // Either the agent-wide cancellation or a CancelReassignmentAttempts call stops any
            // further scheduling.
            if (TaskScheduler.Cancellation.IsCancellationRequested || tokenSource.Token.IsCancellationRequested)
            {
                logger.LogError("Reassignment attempt(s) have been cancelled.");
                return;
            }

            void RecurringActionSubscriber(DateTimeOffset attemptTime, Trigger nextTrigger)
            {
                // Removing earlier subscriptions first keeps at most one pending NDJRetry attempt.
                timerTask.UnsubscribeAllEvents(EventKey.NDJRetry);
                timerTask.SubscribeAsyncFromTime(
                                        EventKey.NDJRetry,
                                        attemptTime,
                                        0,
                                        Recurrence.Once,
                                        async () =>
                                        {
                                            // Each timer run gets its own log scope with a new
                                            // GUID.
                                            using (logger.BeginLogFileScope("DeviceReassignment", default(LogRetentionType), Guid.NewGuid().ToString()))
                                            {
                                                await AttemptAsync(nextTrigger).ConfigureAwait(false);
                                            }
                                        });
            }

            // Trace for a domain-joined logon at time T: SilentRetry at T+2; the counter goes to 1
            // and 2 with further silent retries at T+4 and T+6; at 3 a Retry runs right away; a
            // failed Retry falls through to the final log, giving five attempts in all.
            if (trigger == Trigger.UserLogon || trigger == Trigger.AssignToLoggedInUser)
            {
                RecurringActionSubscriber(DateTimeOffset.UtcNow.AddMinutes(SilentRetryInterval), Trigger.SilentRetry);
                return;
            }
            else if (trigger == Trigger.NetworkChange)
            {
                logger.LogInformation("Scheduling attempt after network cool off at {dateTime}", nextNetworkChangeAttempt);
                // Runs the Retry at the end of the cool-off recorded when this network start
                // began.
                RecurringActionSubscriber(nextNetworkChangeAttempt, Trigger.Retry);
                return;
            }
            else if (trigger == Trigger.SilentRetry)
            {
                if (++silentRetryAttempts < SilentRetryCount)
                {
                    RecurringActionSubscriber(DateTimeOffset.UtcNow.AddMinutes(SilentRetryInterval), Trigger.SilentRetry);
                    return;
                }
                else
                {
                    // Once the silent retries are used up, a Retry is scheduled for the current
                    // time as the last attempt.
                    RecurringActionSubscriber(DateTimeOffset.UtcNow, Trigger.Retry);
                    return;
                }
            }

            // Retry and any other unlisted trigger end here with nothing scheduled.
            logger.LogError("No reassingment retry attempts left.");
        }

        private async Task CreateToastNotificationTimerForWorkStationJoinedDevicesAsync()
        {
            // After a reset to zero, calls one and two subscribe this method as a recurring
            // callback and show a toast; call three shows a final toast and removes the timer.
            if (++toastAlertAttempts <= ToastAlertCount)
            {
                logger.LogDebug("Creating a ToastNotification job with attempt {this.toastAlertAttempts}", toastAlertAttempts);
                timerTask.SubscribeAsyncFromTime(
                                        EventKey.WorkStationJoinedDevicesAlert,
                                        DateTimeOffset.UtcNow.AddMinutes(ToastAlertRetryInterval),
                                        ToastAlertRetryInterval,
                                        Recurrence.Minutely,
                                        CreateToastNotificationTimerForWorkStationJoinedDevicesAsync);
                // The subscription is made before the toast, so a failure while showing the toast
                // still leaves the next alert scheduled.
                await AlertToastAsync();
            }
            else
            {
                logger.LogDebug("Creating a final ToastNotification with attempt {this.toastAlertAttempts}", toastAlertAttempts);
                await AlertToastAsync();
                // Unsubscribing after the final toast stops the minutely recurrence, so at most
                // three toasts are shown per reset.
                timerTask.UnsubscribeAllEvents(EventKey.WorkStationJoinedDevicesAlert);
            }
        }

        private async Task AlertToastAsync()
        {
            try
            {
                // Header and text come from localized resources, and the toast clears any previous
                // notification from this application.
                var resources = new GlobalizationResource();
                var toastData = new Toast
                {
                    Header = resources.GetString("LanvarenLoginFailed"),
                    Text = resources.GetString("ClickHereToLogin"),
                    IsPersistenceRequired = true,
                    ApplicationId = "com.lanvaren.windowsprotectionagent",
                    ClearPreviousNotification = true,
                    Group = "DrNotif",
                };

                // Display is handed to another process over IPC, and failures there are only
                // logged.
                await ipcHelper.DelegateToIpcAsync(new IpcEntity()
                {
                    IpcTypes = IpcTypes.DisplayToast,
                    RequestObject = toastData,
                }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "AlertToastAsync");
            }
        }
    }
}
