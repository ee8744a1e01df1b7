/*
 * Schedules a one-shot enrollment resilience timer, due a trigger interval after the last command
 * execution, and handles the event when it fires. ScheduleEnrollmentResilienceAsync reads both
 * values from the business layer and subscribes a ONCE timer under the ENROLLMENT_RESILIENCE key.
 * The timer's action inserts the given event type back into the event manager.
 * ExecuteEnrollmentResilienceAsync processes the event and removes it from the event manager, then
 * picks a follow-up by event type: reschedule the timer, queue a plain ENROLLMENT_RESILIENCE
 * event, or clear and reschedule timers when the defer flag is on and a queued device action
 * exists. Both methods log exceptions instead of throwing them.
 */
using VELVEREN.Win32.TaskScheduler.EnrollmentResilienceScheduler.Interfaces;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.EventManager;
using VELVEREN.Win32.Utilities.FeatureHelper;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.TimerThread;
using EvviNo.Hub.Win32Agent.Enrollment.Business.EnrollmentResilience;

namespace VELVEREN.Win32.TaskScheduler.EnrollmentResilienceScheduler
{
    public class EnrollmentResilienceScheduler : IEnrollmentResilienceScheduler
    {
        private readonly IEnrollmentResilienceBusiness enrollmentResilienceBusiness;
        private readonly ITimerTask timerTask;
        private readonly IEventManager eventManager;
        private readonly ILogger<EnrollmentResilienceScheduler> logger;
        private readonly IFeatureHelper featureHelper;

        public EnrollmentResilienceScheduler(
            IEnrollmentResilienceBusiness enrollmentResilienceBusiness,
            ITimerTask timerTask,
            IEventManager eventManager,
            ILogger<EnrollmentResilienceScheduler> logger,
            IFeatureHelper featureHelper)
        {
            this.enrollmentResilienceBusiness = enrollmentResilienceBusiness;
            this.timerTask = timerTask;
            this.eventManager = eventManager;
            this.logger = logger;
            this.featureHelper = featureHelper;
        }

        public async Task<bool> ScheduleEnrollmentResilienceAsync(EventType eventType)
        {
            // Starts true so that a null last execution time, which schedules nothing, still
            // reports success; only an exception turns it false.
            var isSuccessful = true;
            try
            {
                var lastExecutionTime = await enrollmentResilienceBusiness.GetCommandLastExecutionTimeAsync().ConfigureAwait(false);
                var triggerInterval = await enrollmentResilienceBusiness.GetCommandTriggerIntervalAsync().ConfigureAwait(false);
                // With no recorded last execution there is no base time, so no timer is set.
                // Example: last run at 10:00:00 with an interval of 300 gives a due time of
                // 10:05:00; unlike the execute path, a due time already in the past is not moved
                // forward here.
                if (lastExecutionTime != null)
                {
                    // A recurrence interval of 0 with ONCE gives a single firing, and the lambda
                    // captures eventType, so the timer re-inserts the same event type it was
                    // scheduled with.
                    timerTask.SubscribeFromTime(EventKey.ENROLLMENT_RESILIENCE, 
                        lastExecutionTime.Value.AddSeconds(triggerInterval), 
                        recurrenceInterval: 0, 
                        Recurrence.ONCE,
                        actionMethod: () => enrollmentResilienceBusiness.InsertEventToEventManager(eventType));
                    logger.LogInformation(
                        "Enrollment resilience is scheduled at {lastExecutionTime}",
                        lastExecutionTime.Value.AddSeconds(triggerInterval));
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception while scheduling Enrollment resilience");
                isSuccessful = false;
            }

            return isSuccessful;
        }


        public async Task ExecuteEnrollmentResilienceAsync(EventType eventType)
        {
            try
            {
                await enrollmentResilienceBusiness.ProcessEnrollmentResilienceAsync(eventType).ConfigureAwait(false);

                // Removal comes after processing, so if ProcessEnrollmentResilienceAsync throws,
                // the catch skips both the removal and any rescheduling below.
                eventManager.RemoveEventFromEventManager(JobType.None, eventType);

                switch (eventType)
                {
                    case EventType.ENROLLMENT_RESILIENCE_WITH_COMMAND:
                        // Once the enrollment resilience steps are completed, the scheduling is done only from the next command executions,
                        // So to schedule we need to the read the lastExecutionTime to schedule next iteration.
                        var lastExecutionTime =
                            await enrollmentResilienceBusiness.GetCommandLastExecutionTimeAsync().ConfigureAwait(false);
                        var triggerInterval = await enrollmentResilienceBusiness.GetCommandTriggerIntervalAsync().ConfigureAwait(false);
                        if (lastExecutionTime.HasValue)
                        {
                            // A due time already in the past is rebased on now, so the timer fires
                            // one interval from now. Example: last run at 09:00, interval 600, now
                            // 10:00; the due time 09:10 has passed, so the timer is set for 10:10.
                            if (DateTime.Compare(lastExecutionTime.Value.AddSeconds(triggerInterval), DateTime.Now) < 0)
                            {
                                lastExecutionTime = DateTime.Now;
                            }
                            timerTask.SubscribeFromTime(EventKey.ENROLLMENT_RESILIENCE,
                                lastExecutionTime.Value.AddSeconds(triggerInterval),
                                recurrenceInterval: 0,
                                Recurrence.ONCE,
                                actionMethod: () => enrollmentResilienceBusiness.InsertEventToEventManager(eventType));
                            logger.LogInformation(
                                "Enrollment resilience is scheduled at {lastExecutionTime}",
                                lastExecutionTime.Value.AddSeconds(triggerInterval));
                        }
                        break;
                    case EventType.ENROLLMENT_RESILIENCE_WITH_ENROLLMENT_STEPS:
                        // The enrollment-steps variant sets no timer and queues the general
                        // ENROLLMENT_RESILIENCE event at once.
                        enrollmentResilienceBusiness.InsertEventToEventManager(EventType.ENROLLMENT_RESILIENCE);
                        break;
                    case EventType.SAVE_HUB_ENROLLMENT_CONTEXT:
                        // Both the lookup result and the flag value must be true, so a missing key
                        // counts as disabled; the non-short-circuit & reads isEnabled after
                        // TryGetFeatureKeyValue has assigned it.
                        var isFeatureEnabled = featureHelper.TryGetFeatureKeyValue("DeferEnrollmentFeatureFlag", out bool isEnabled) & isEnabled;
                        // The && short-circuits, so the device queue check is awaited only when
                        // the flag is enabled.
                        if (isFeatureEnabled && await enrollmentResilienceBusiness.CheckEnrollmentResilienceDeviceQueueActionExistsAsync().ConfigureAwait(false))
                        {
                            //Schedule for next iteration
                            timerTask.UnsubscribeAllEvents(EventKey.ENROLLMENT_RESILIENCE);
                            // Existing ENROLLMENT_RESILIENCE subscriptions are cleared first, and
                            // the new timer uses the WITH_COMMAND type, so when it fires it
                            // re-inserts that type rather than SAVE_HUB_ENROLLMENT_CONTEXT.
                            await ScheduleEnrollmentResilienceAsync(EventType.ENROLLMENT_RESILIENCE_WITH_COMMAND).ConfigureAwait(false);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Failures in processing, removal or rescheduling are logged and swallowed, so the
                // returned task completes without error.
                logger.LogError(ex, "Exception while scheduling Enrollment resilience");
            }
        }
    }
}
