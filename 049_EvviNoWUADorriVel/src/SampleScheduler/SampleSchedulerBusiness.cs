/*
 * Schedules and sends the agent's periodic device samples. ScheduleAllSamplesAsync walks both
 * sample-type lists and reads each type's interval and last stored send time. It subscribes a
 * recurring timer callback whose first run depends on that history, and queues the subscription
 * IDs so UnscheduleAllSamples can cancel them later. Each callback runs
 * SendAndSaveSampleScheduleAsync, which picks the sender by list membership and then stores the
 * current UTC time in the same format the scheduler parses, feeding the next scheduling pass.
 * Calling the scheduling method again without unscheduling first adds another subscription for
 * every type.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Logging;
using EvviNo.WUA.DorriVel.SampleScheduler.Interfaces;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.TimerThread;
using VELVEREN.Win32.Utilities;
using Core.Business;
using Core.Model;
using SampleType = VELVEREN.Win32.Agent.Entity.SampleType;

namespace EvviNo.WUA.DorriVel.SampleScheduler
{
    public class SampleSchedulerBusiness : ISampleSchedulerBusiness
    {
        /// <summary>
        /// Passed as the final argument of SubscribeAsyncFromRandomInterval when a sample is
        /// overdue or its stored time cannot be used.
        /// </summary>
        private const int MaxRandomRetryInterval = 3600;

        /// <summary>
        /// Types in this list go through the original sender, whose result carries a hash that is
        /// stored along with the send time.
        /// </summary>
        private static readonly List<SampleType> UnifiedAgentSampleList = new List<SampleType>
        {
            SampleType.AGENTSETTINGS, // 8,
            SampleType.APPINFO, // 7,
            SampleType.NETWORKDEVICE, // 9,
            SampleType.NETWORKSETTING, // 10,
            SampleType.SERVICEPROTECTIONSPAYLOAD, // 4,
            SampleType.WINDOWSINTEGRATION, // 13,
            SampleType.WINDOWSCLOUDMANAGEMENT, // 14,
            SampleType.CERTPROFILEV2 , // 1,
            SampleType.CHECKINDEVICEMANAGEMENTAPI, // 15,
            SampleType.DEVICEINFORMATION, // 19
            SampleType.ENGINECOMPLIANCE, // 20,
            SampleType.GEOLOCATION, // 24,
            SampleType.HARDWARE // 28
        };

        /// <summary>
        /// Membership in this list routes a type to the V2 sender, and these types are saved with
        /// an empty hash; every type here is also scheduled together with the first list.
        /// </summary>
        private static readonly List<SampleType> UnifiedAgentV2SampleList = new List<SampleType>()
        {
            SampleType.ALERTQUERY, // 12
            SampleType.GETMSIXAPPS, // 32
            SampleType.DEVICEERRORSCOLLECTOR, // 17
            SampleType.POLICYMANAGEMENTV2, // 22
            SampleType.DEVICESENSORSAMPLE, // 18
            SampleType.ENROLLMENTSTATUS,    // 21
            SampleType.HOSTREQUEST,    // 23
            SampleType.COMPLIANCEPOLICY, // 27
            SampleType.PROMPTCREDENTIAL, // 26
            SampleType.WINDOWSFIREWALLSTATUS, // 29
            SampleType.WINDOWSADMXPOLICIES, // 30
            SampleType.STAGINGWIFIPROVISIONING, // 31
            SampleType.VPNCERTSTATE,    // 33
            SampleType.IFWFINAL, // 6
            SampleType.PRODUCTPROVISIONING // 34
        };
 
        private readonly ISampleIntervalBusiness sampleIntervalBusiness;

        private readonly IScheduleSampleBusiness scheduleSampleBusiness;

        private readonly ISampleSender sampleSender;
        private readonly ISampleSenderV2 sampleSenderV2;

        /// <summary>
        /// Holds every timer subscription ID created by scheduling until UnscheduleAllSamples
        /// removes it. The queue is concurrent, so enqueues and dequeues from different threads do
        /// not corrupt it.
        /// </summary>
        private readonly ConcurrentQueue<int> timerTaskIds = new ConcurrentQueue<int>();
        private readonly ITimerTask timerTask;
        private readonly ILogger<SampleSchedulerBusiness> logger;

        /// <summary>
        ///     Instantiates the sample schedule business
        /// </summary>
        /// <param name="sampleIntervalBusiness">The sample interval business dependency.</param>
        /// <param name="scheduleSampleBusiness">The scheduled sample business dependency.</param>
        /// <param name="sampleSender">The sample sender dependency</param>
        /// <param name="sampleSenderV2">The sample sender V2 dependency</param>
        /// <param name="logger">The logger.</param>
        /// <param name="timerTask">The timer task.</param>

        public SampleSchedulerBusiness(ISampleIntervalBusiness sampleIntervalBusiness,
            IScheduleSampleBusiness scheduleSampleBusiness, ISampleSender sampleSender, ISampleSenderV2 sampleSenderV2, ILogger<SampleSchedulerBusiness> logger,
            ITimerTask timerTask)
        {
            this.sampleSender = sampleSender;
            this.sampleSenderV2 = sampleSenderV2;
            this.logger = logger;
            this.sampleIntervalBusiness = sampleIntervalBusiness;
            this.scheduleSampleBusiness = scheduleSampleBusiness;
            this.timerTask = timerTask;
        }

        /// <summary>
        ///     Schedules all the samples with respect to the given interval
        /// </summary>
        /// <returns>True if all samples are scheduled successfully.</returns>

        public async Task<bool> ScheduleAllSamplesAsync(bool processNow = false)
        {

            // The result turns false if any single type fails to schedule, but the loop keeps
            // going, so the other types are still scheduled.
            var isSuccessful = true;
            try
            {
                // Besides this log line, processNow's only effect is choosing the immediate
                // subscription below for every type.
                if (processNow)
                {
                    logger.LogDebug("Reassignment completed. Sending sample");
                }

                foreach (var sampleType in UnifiedAgentSampleList.Concat(UnifiedAgentV2SampleList))
                {
                    try
                    {
                        // The interval is in minutes: it is added to the last send time with
                        // AddMinutes and scaled by EventInterval.MINUTES for the timer.
                        var interval = await sampleIntervalBusiness.GetSampleIntervalAsync(sampleType).ConfigureAwait(false);
                        var sampleModel = await scheduleSampleBusiness.GetLastSampleSentTimeAsync(sampleType.ToString());
                        var lastSentTime = sampleModel?.LastSentTime;
                        var newSchedule = DateTimeOffset.UtcNow;
                        // newSchedule starts as now and moves only when a stored time parses in
                        // the exact UTC format and is not in the future. For example, a stored
                        // time of 20 minutes ago with a 60-minute interval gives a first run 40
                        // minutes from now.
                        if (!string.IsNullOrWhiteSpace(lastSentTime) &&
                            DateTimeOffset.TryParseExact(lastSentTime,
                                "yyyy-MM-ddTHH:mm:ssZ",
                                CultureInfo.InvariantCulture,
                                DateTimeStyles.AdjustToUniversal,
                                out var parsedLastSentTime))
                        {
                            // A future stored time leaves newSchedule at the earlier UtcNow, so
                            // the later comparison fails and the type falls to the random-interval
                            // branch. A non-empty string that does not parse ends up there the
                            // same way.
                            if (parsedLastSentTime > DateTimeOffset.UtcNow)
                            {
                                logger.LogWarning("lastSentTime {LastSentTime} for {SampleType} is in the future. Scheduling sample using random interval.", lastSentTime, sampleType);
                            }
                            else
                            {
                                newSchedule = parsedLastSentTime.AddMinutes(interval);
                            }
                        }

                        // With no stored time, or on a reassignment, the timer is subscribed to
                        // recur at the interval from now, regardless of send history.
                        if (string.IsNullOrEmpty(lastSentTime) || processNow)
                        {
                            // The lambda captures the loop variable, which C# makes fresh for each
                            // foreach iteration, so every callback sends its own type.
                            timerTaskIds.Enqueue(timerTask.Subscribe(EventKey.SAMPLE, interval * EventInterval.MINUTES,
                                Recurrence.Seconds, () => SendAndSaveSampleScheduleAsync(sampleType)));
                        }
                        else if (DateTimeOffset.UtcNow < newSchedule)
                        {
                            // The next run is still ahead, so the first run is pinned to
                            // newSchedule and later runs follow the interval.
                            timerTaskIds.Enqueue(timerTask.SubscribeAsyncFromTime(EventKey.SAMPLE, newSchedule,
                                interval * EventInterval.MINUTES,
                                Recurrence.Seconds,
                                () => SendAndSaveSampleScheduleAsync(sampleType)));
                        }
                        else
                        {
                            // The next run is already overdue, for example last sent 90 minutes
                            // ago with a 60-minute interval, so the timer is subscribed through
                            // the random-interval variant.
                            timerTaskIds.Enqueue(timerTask.SubscribeAsyncFromRandomInterval(EventKey.SAMPLE, interval * EventInterval.MINUTES,
                                Recurrence.Seconds,
                                () => SendAndSaveSampleScheduleAsync(sampleType), MaxRandomRetryInterval));
                        }

                        logger.LogDebug(
                            "Scheduled sample collection for {sampleType} at every {interval} minutes",
                            sampleType, interval);
                    }
                    catch (Exception exception)
                    {
                        logger.LogError(exception, "Exception while scheduling {Key}", sampleType);
                        isSuccessful = false;
                    }
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Outer exception while scheduling all.");
                isSuccessful = false;
            }

            return isSuccessful;
        }

        /// <summary>
        ///     Support function to unsubscribe all the schedule ids which are kept in memory.
        /// </summary>
        public void UnscheduleAllSamples()
        {
            // Drains the queue, unsubscribing each stored ID once; afterwards the queue is empty
            // and a new scheduling pass starts with no subscriptions.
            while (timerTaskIds.IsEmpty != true && timerTaskIds.TryDequeue(out var key))
            {
                timerTask.Unsubscribe(key);
            }
        }

        /// <summary>
        ///     Sends the sample and save the sample schedule of the sample passed
        /// </summary>
        /// <param name="sample">sampleType</param>
        public async Task SendAndSaveSampleScheduleAsync(SampleType sample)
        {
            try
            {
                // Each send runs in its own correlation ID logging scope, so the log lines from
                // one callback can be grouped.
                using (logger.BeginCorrelationIdScope())
                {
                    // Stays empty for V2 types and for a failed call to the original sender.
                    string hashContent = string.Empty;
                    if (UnifiedAgentV2SampleList.Contains(sample))
                    {
                        await SendSampleV2Async(sample).ConfigureAwait(false);
                    }
                    else
                    {
                        hashContent = await SendSampleAsync(sample).ConfigureAwait(false);
                    }

                    // VPNCERTSTATE returns before the save, so no send time is ever stored for it
                    // and each scheduling pass finds no history for it.
                    if (sample == SampleType.VPNCERTSTATE)
                    {
                        // VPNCERTSTATE is not saved in the DB.
                        return;
                    }

                    logger.LogDebug("Saving the sample sent time for {sample}", sample);

                    // Both send helpers catch their own errors, so the time is saved whether or
                    // not the send succeeded. The time format matches the one
                    // ScheduleAllSamplesAsync parses.
                    await scheduleSampleBusiness.SaveSampleScheduleAsync(new SampleSchedulerModel
                    {

                        LastSentTime = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture),
                        SampleType = sample.ToString(),
                        SampleHash = hashContent
                    }).ConfigureAwait(false);

                }
            }
            catch (Exception exception)
            {
                // Errors from the save are logged here and not rethrown, so the timer callback
                // does not fail.
                logger.LogError(exception, "Error occurred while saving sample schedule");
            }
        }

        /// <summary>
        ///     Sends the given sample.
        /// </summary>
        /// <param name="sampleType">Type of the sample.</param>
        /// <returns>The hash content if the sample is sent successfully, otherwise an empty string.</returns>
        public async Task<string> SendSampleAsync(SampleType sampleType)
        {
            try {
                logger.LogDebug("Sending Sample {sampleType}", sampleType);
                // The original sender returns a success flag and a hash; the hash is passed back
                // only when the flag is true.
                var (status, hashContent) = await sampleSender.SendSampleAsync(sampleType, null).ConfigureAwait(false);
                return status ? hashContent : string.Empty;
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Sample sending failed {sampleType}", sampleType);
            }

            // Reached only after an exception, which yields the same empty string as a failed
            // send.
            return string.Empty;
        }

        /// <summary>
        ///     Sends the given sample.
        /// </summary>
        /// <param name="sampleType">Type of the sample.</param>
        public async Task SendSampleV2Async(SampleType sampleType)
        {
            try
            {
                logger.LogDebug("Sending Sample {sampleType}", sampleType);
                // No result or hash is read from the V2 sender; a thrown error is logged and
                // swallowed.
                await sampleSenderV2.SendSampleAsync(sampleType).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Sample sending failed {sampleType}", sampleType);
            }
        }
    }
}
