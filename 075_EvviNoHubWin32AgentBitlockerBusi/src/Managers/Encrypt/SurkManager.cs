/*
 * Reacts to BitLocker unlock events by running the SURK flow: it adds protectors for the unlocked
 * drive, then sends a sample and retries through a timer when sending fails. Events arrive in two
 * ways. A live subscription is set up by CheckAndSubscribeToSurkAsync for fixed-drive unlocks, and
 * VolumeUnlockEventReaderAsync reads three event types logged since the last boot. Both paths feed
 * ProcessBitlockerEventAsync, which a one-slot semaphore runs one record at a time before calling
 * InitiateBitlockerSingleUseRecoveryKeyAsync. Three counters act as run-once guards. The
 * subscription and event-reader counters are never reset here. The pending-sample counter is
 * cleared only by ResetPendingSampleCounter.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Bitlocker;
using VELVEREN.Win32.Utilities.EventDiagnostics;
using VELVEREN.Win32.Utilities.FeatureHelper;
using Microsoft.Extensions.Logging;
using Polly;
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Providers;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Helper;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Sample;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Encrypt
{
    /// <inheritdoc/>
    public class SurkManager : ISurkManager
    {
        private readonly IDeviceManagementProvider deviceManagementProvider;
        private readonly ILogger<SurkManager> logger;
        private readonly IEventListener eventListener;
        private readonly ITimerTask timerTask;
        private readonly ISampleManager sampleManager;
        private readonly IFeatureHelper featureHelper;
        private readonly ISurkHelper surkHelper;
        /// <summary>
        /// Subscription guard. Incremented only after the SURK-enabled check passes, so calls made
        /// while SURK is disabled do not use up the single attempt.
        /// </summary>
        private int counter;
        /// <summary>
        /// Event-reader guard. Only incremented and never decremented, so the reader does its work
        /// on the first call per instance only.
        /// </summary>
        private int volumeReaderCounter;
        /// <summary>
        /// Pending-sample guard. Stays above zero after the first call, even on early return, until
        /// ResetPendingSampleCounter sets it back to 0.
        /// </summary>
        private int sendPendingSampleCounter;
        /// <summary>
        /// Initial and maximum count of 1, so only one event record is processed at a time.
        /// </summary>
        private readonly SemaphoreSlim processSemaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Initializes a new instance of the <see cref="SurkManager"/> class.
        /// </summary>
        /// <param name="deviceManagementProvider">The device management interrogator.</param>
        /// <param name="surkHelper">The surk helper.</param>
        /// <param name="eventListener">The eventListener.</param>
        /// <param name="featureHelper"> featureHelper</param>
        /// <param name="timerTask">The timer task.</param>
        /// <param name="sampleManager">The sample manager.</param>
        /// <param name="logger">The logger.</param>
        public SurkManager(IDeviceManagementProvider deviceManagementProvider,
                           ISurkHelper surkHelper,
                           IEventListener eventListener,
                           IFeatureHelper featureHelper,
                           ITimerTask timerTask,
                           ISampleManager sampleManager,
                           ILogger<SurkManager> logger)
        {
            this.deviceManagementProvider = deviceManagementProvider;
            this.surkHelper = surkHelper;
            this.eventListener = eventListener;
            this.featureHelper = featureHelper;
            this.timerTask = timerTask;
            this.sampleManager = sampleManager;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public async Task CheckAndSubscribeToSurkAsync(TimeSpan retryTimeSpan)
        {
            try
            {
                // Even though we set the subscription to happen once, after Bitlocker enhanced flow, we still want to ensure there is only a single subscription if the agent is restarted or if the device checkin runs many times
                if (!await surkHelper.IsSurkEnabledAsync().ConfigureAwait(false))
                {
                    logger.LogInformation("SURK is diabled. Skipping Subscription.");
                    return;
                }

                // Counter increments atomically and the check uses the value that call returned; any value
                // above 1 means a subscription already began in this process, even if it is still
                // retrying.
                if (Interlocked.Add(ref this.counter, 1) > 1)
                {
                    // A second caller returns here even while the first one is still retrying
                    // inside the policy below.
                    logger.LogDebug("Already subscribed to SURK. Skipping Subscription.");
                    return;
                }

                // The policy retries when the listener returns null or throws. There is no limit
                // on attempts, so this await does not complete until a subscription exists.
                await Polly.Policy.HandleResult<Subject<EventLogRecord>>(subject => subject == null)
                            .Or<Exception>()
                            .WaitAndRetryForeverAsync(
                                retryAttempt =>
                                {
                                    // Fixed delay for every attempt. For example, a 30-second
                                    // TimeSpan means a retry every 30 seconds, with no backoff.
                                    return retryTimeSpan;
                                },
                                (result, retryAttempt, timespan) =>
                                {
                                    // Logged before each delay. Returning a completed task lets
                                    // the next attempt start right after the wait.
                                    logger.LogWarning("Failed to subscribe to SURK - Fixed Drive Unlock Event. Delaying for {Delay}, then making retry {RetryAttempt}", timespan.ToString(), retryAttempt);
                                    return Task.CompletedTask;
                                })
                             .ExecuteAsync(async () =>
                             {
                                 // Listens only for the fixed-drive unlock ID, in the BitLocker
                                 // Management log from the BitLocker API provider.
                                 var eventModel = new EventModel("Microsoft-Windows-BitLocker/BitLocker Management", "Microsoft-Windows-BitLocker-API", new List<long> { (long)BitlockerEventIdEnum.FixedDriveUnlock }, string.Empty, string.Empty);

                                 var subject = this.eventListener.ListenEventLogEvents(eventModel);

                                 // A null subject is not subscribed. It is returned so that the
                                 // policy sees it and retries.
                                 if (subject != null)
                                 {
                                     // Each live record goes through the same serialized handler
                                     // as records read from the event viewer.
                                     subject.Subscribe(async eventLogRecord =>
                                     {
                                         await this.ProcessBitlockerEventAsync(eventLogRecord, BitlockerEventIdEnum.FixedDriveUnlock).ConfigureAwait(false);
                                     });
                                     logger.LogInformation("Subscribed to SURK - For Fixed Drive Unlock Event.");
                                 }

                                 // The subject is returned so the HandleResult check can decide
                                 // between success and retry.
                                 return await Task.FromResult(subject);
                             }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Only exceptions raised outside the retry policy reach this handler, such as one
                // from the SURK-enabled check.
                logger.LogError(ex, "CheckAndSubscribeToSurkAsync");
            }
        }

        /// <inheritdoc/>
        public async Task VolumeUnlockEventReaderAsync()
        {
            // Unlike the other guards, the check below reads the field again instead of the value
            // Add returned.
            Interlocked.Add(ref this.volumeReaderCounter, 1);
            if (this.volumeReaderCounter > 1)
            {
                logger.LogDebug("Read of volume unlock events in progress. Skipping read of volume unlock events.");
                return;
            }

            // Pending samples are sent before the SURK check, so keys already waiting are sent
            // even when SURK is now disabled.
            await this.SendPendingSampleAsync().ConfigureAwait(false);

            // When SURK is disabled, no events are read at all, although the reader counter has
            // already been incremented.
            if (!await surkHelper.IsSurkEnabledAsync().ConfigureAwait(false))
            {
                logger.LogInformation("SURK is diabled. Skipping read of volume unlock events.");
                return;
            }

            // System boot time in time since reboot in case of Windows 10 "Fast Startup".
            var lastBootTime = this.GetLastRebootTimeStamp();

            // Check for caches mounts during the last reboot.
            this.ReadSurkEventViewer(lastBootTime, BitlockerEventIdEnum.OsDriveUnlock);

            // Check for manual volume unlocks.
            this.ReadSurkEventViewer(lastBootTime, BitlockerEventIdEnum.OsDriveUnlockApiManagement);

            // Check for any auto volume unlocks
            this.ReadSurkEventViewer(lastBootTime, BitlockerEventIdEnum.FixedDriveUnlock);
        }

        /// <inheritdoc/>
        public async Task SendPendingSampleAsync()
        {
            // Uses the value returned by Add, so exactly one caller gets past this point until the
            // counter is reset.
            if (Interlocked.Add(ref this.sendPendingSampleCounter, 1) > 1)
            {
                logger.LogDebug("SendPendingSample is in progress. Skipping.");
                return;
            }

            // Returning here leaves the counter raised, so later calls skip until
            // ResetPendingSampleCounter runs.
            if (!await surkHelper.CheckForPendingSurkKeysAsync().ConfigureAwait(false))
            {
                this.logger.LogDebug("No pending rotation keys to escrow. Skipping send sample.");
                return;
            }

            // A failed send schedules a retry 5 minutes from now.
            await this.SendSampleAsync(DateTimeOffset.Now.AddMinutes(5)).ConfigureAwait(false);
        }

        /// <inheritdoc/>
        public void ResetPendingSampleCounter()
        {
            this.logger.LogDebug("Resetting sample counter.");
            // A plain write, not an Interlocked one. This clears the guard so
            // SendPendingSampleAsync can run again.
            this.sendPendingSampleCounter = 0;
        }

        /// <summary>
        /// Gets system boot time in time since reboot in case of Windows 10 "Fast Startup".
        /// </summary>
        /// <returns>Returns boot time.</returns>
        private DateTime GetLastRebootTimeStamp()
        {
            // Converted to UTC so the event-time filter built from it is compared in UTC.
            return this.deviceManagementProvider.GetOperatingSystem().LastBootUpTime.ToUniversalTime();
        }

        /// <summary>
        /// Handle the the flow to inject single use key protector.
        /// </summary>
        /// <param name="driveLetter">the drive letter.</param>
        /// <param name="currentProtectorId">Id of the protector.</param>
        /// <param name="eventTimeCreated">Timestamp for the BitLocker event.</param>
        /// <returns>Task.</returns>
        private async Task InitiateBitlockerSingleUseRecoveryKeyAsync(string driveLetter, string currentProtectorId, DateTimeOffset eventTimeCreated)
        {
            try
            {
                // Both the enhancement-mode flag and SURK must be enabled. The SURK check is
                // skipped when the flag is already off.
                if (!await this.featureHelper.IsFeatureEnabledAsync("BitlockerEnhancementMode").ConfigureAwait(false) || !await surkHelper.IsSurkEnabledAsync().ConfigureAwait(false))
                {
                    logger.LogInformation("SURK is diabled or bitlocker not in enhanced mode. Skipping SURK flow.");
                    return;
                }

                logger.LogDebug("Starting SURK Process:");

                // The helper decides from the protector ID whether to continue. A false result
                // ends the flow without logging here.
                if (!await surkHelper.CanProceedWithSurkAsync(currentProtectorId).ConfigureAwait(false))
                {
                    return;
                }

                // Some records carry no drive letter. The letter is then looked up from the volume
                // that holds the protector.
                if (string.IsNullOrWhiteSpace(driveLetter))
                {
                    logger.LogWarning("Drive letter not found in event property for protector ID: {ProtectorID}.", currentProtectorId);
                    driveLetter = surkHelper.GetDriveLetterFromVolumeByProtectorID(currentProtectorId);
                }

                // Protectors are added before any sample is sent. On failure, no sample is sent
                // for this event.
                if (!await surkHelper.AddProtectorsForSurkAsync(driveLetter, currentProtectorId, eventTimeCreated).ConfigureAwait(false))
                {
                    logger.LogError("Failed SURK flow for {driveLetter}", driveLetter);
                    return;
                }

                // A failed send schedules a retry 5 minutes from now.
                await this.SendSampleAsync(DateTimeOffset.Now.AddMinutes(5)).ConfigureAwait(false);
                logger.LogDebug("SURK procecess Completed.");
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so one failed record does not stop the
                // others.
                logger.LogError(ex, nameof(this.InitiateBitlockerSingleUseRecoveryKeyAsync));
            }
        }

        /// <summary>
        /// Process the event log record.
        /// </summary>
        /// <param name="eventLogRecord">the event log record.</param>
        /// <param name="bitlockerEvent">the bitlocker event.</param>
        /// <returns>Task.</returns>
        private async Task ProcessBitlockerEventAsync(EventLogRecord eventLogRecord, BitlockerEventIdEnum bitlockerEvent)
        {
            // Waits for the single slot, so records from the live subscription and from the reader
            // never overlap.
            await this.processSemaphore.WaitAsync().ConfigureAwait(false);

            try
            {
                // Throws when the record has no TimeCreated. The catch below logs it, and the
                // finally block still releases the semaphore.
                var eventTimeCreated = eventLogRecord.TimeCreated.Value.ToUniversalTime();
                // OS-drive unlock records keep the drive in the Volume property. The other event
                // types use VolumeMountPoint.
                var driveLetter = this.eventListener.GetPropertyValueFromEventLogRecord(eventLogRecord, bitlockerEvent == BitlockerEventIdEnum.OsDriveUnlock ? "Volume" : "VolumeMountPoint");
                // The protector ID is wrapped in braces. For example, a property value of abc
                // becomes {abc}.
                var currentProtectorId = $"{{{this.eventListener.GetPropertyValueFromEventLogRecord(eventLogRecord, bitlockerEvent == BitlockerEventIdEnum.OsDriveUnlock ? "OptionalGUID" : "ProtectorGUID")}}}";

                this.logger.LogInformation("Found {bitlockerEvent} event for {driveLetter} {currentProtectorId} {eventTimeCreated}", bitlockerEvent.ToString(), driveLetter, currentProtectorId, eventTimeCreated);
                await this.InitiateBitlockerSingleUseRecoveryKeyAsync(driveLetter, currentProtectorId, eventTimeCreated).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(this.ProcessBitlockerEventAsync));
            }
            finally
            {
                // Released in finally so that an exception cannot leave later records waiting
                // forever.
                this.processSemaphore.Release();
            }
        }

        /// <summary>
        /// Reads the event viewer events.
        /// </summary>
        /// <param name="lastRecordTimestamp">The last record timestamp read.</param>
        /// <param name="bitlockerEvent">the bitlocker event.</param>
        private void ReadSurkEventViewer(DateTimeOffset lastRecordTimestamp, BitlockerEventIdEnum bitlockerEvent)
        {
            try
            {
                // Sixty seconds are taken off the start time. For example, a boot at 08:00:30Z
                // gives a filter time of 07:59:30Z. MinValue is kept as it is, since subtracting
                // from it would throw.
                var filterUpdationTime = lastRecordTimestamp != DateTimeOffset.MinValue ? lastRecordTimestamp.AddSeconds(-60) : DateTimeOffset.MinValue;

                // Builds an extra TimeCreated condition beginning with "and" in UTC. With no start
                // time, it is empty and no time condition is passed.
                var filterDate = filterUpdationTime != DateTimeOffset.MinValue ? $"and *[System[TimeCreated[@SystemTime > '{filterUpdationTime.ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ")}']]]" : string.Empty;
                this.logger.LogDebug("Starting Unlocked Event Reader for {bitlockerEvent}", bitlockerEvent.ToString());
                // OS-drive unlocks are read from the System log from the BitLocker driver
                // provider. The other two types come from the BitLocker Management log from the
                // API provider.
                var eventModel = new EventModel(bitlockerEvent == BitlockerEventIdEnum.OsDriveUnlock ? "System" : "Microsoft-Windows-BitLocker/BitLocker Management", bitlockerEvent == BitlockerEventIdEnum.OsDriveUnlock ? "Microsoft-Windows-BitLocker-Driver" : "Microsoft-Windows-BitLocker-API", new List<long> { (long)bitlockerEvent }, string.Empty, filterDate);

                // A fresh subject for each read. It is disposed once ReadEventViewerEvents
                // returns.
                using (var subject = new Subject<EventLogRecord>())
                {
                    // Records read here use the same serialized handler as live events.
                    subject.Subscribe(async eventLogRecord =>
                    {
                        await this.ProcessBitlockerEventAsync(eventLogRecord, bitlockerEvent).ConfigureAwait(false);
                    });

                    // Records are pushed into the subject by the listener. The subscription above
                    // handles each one.
                    this.eventListener.ReadEventViewerEvents(eventModel, subject);
                    this.logger.LogDebug("Completed Unlocked Event Reader for {bitlockerEvent}", bitlockerEvent.ToString());
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, nameof(this.ReadSurkEventViewer));
            }
        }

        /// <summary>
        /// Delete the recovery keys and then send sample to UEM.
        /// </summary>
        /// <param name="serverKeyProtectors">List of key protectors detected on server.</param>
        private async Task DeleteKeysAndSendSampleAsync(IEnumerable<string> serverKeyProtectors)
        {
            // A sample is sent again only if deleting the keys reported success.
            var result = await this.surkHelper.DeleteRecoveryKeysAsync(serverKeyProtectors).ConfigureAwait(false);
            if (result)
            {
                await this.SendSampleAsync(DateTimeOffset.Now.AddMinutes(5)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Sending sample and creating a timer job to resend sample.
        /// </summary>
        /// <param name="nextAttempt"> time for next attempt</param>
        private async Task SendSampleAsync(DateTimeOffset nextAttempt)
        {
            // Any pending retry job for this key is removed first, so at most one scheduled resend
            // exists when a new one is added below.
            this.timerTask.UnsubscribeAllEvents(VELVEREN.Win32.Agent.Entity.TimerThread.EventKey.SendSurkPendingKeys);

            (var sampleSent, var sentKeys) = await this.sampleManager.SendAndValidateSampleAsync(true).ConfigureAwait(false);
            // On success, the keys that were sent are deleted, which can lead to one more send
            // through DeleteKeysAndSendSampleAsync.
            if (sampleSent)
            {
                logger.LogDebug("Sample succeeded. Deleting escrow in progress keys.");
                await this.DeleteKeysAndSendSampleAsync(sentKeys).ConfigureAwait(false);
            }
            else
            {
                // The timer job runs once at nextAttempt. Its callback calls this method again
                // with a time 24 hours later, so each further failure moves the retry another 24
                // hours on.
                logger.LogError("Sending sample failed. Creating timer job to sent sample during next attempt and  schedule after 24 hours in case it fails");

                // Create timer job to resend sample at the next attempt time; if that fails, schedule after 24 hours.
                this.timerTask.SubscribeAsyncFromTime(VELVEREN.Win32.Agent.Entity.TimerThread.EventKey.SendSurkPendingKeys, nextAttempt, 0, VELVEREN.Win32.Agent.Entity.TimerThread.Recurrence.ONCE, () =>
                {
                    // Schedule after 24 hour
                    return this.SendSampleAsync(DateTimeOffset.Now.AddHours(24));
                });
            }
        }
    }
}
