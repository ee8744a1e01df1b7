/*
 * Schedules and runs retries of silent enrollment. Retry state lives in a device action queue
 * entry of type EnrollmentResilience, which holds the last execution time and the interval to
 * wait. Event manager jobs trigger attempts at logon, on network return or immediately.
 * ProcessEnrollmentResilienceAsync runs an attempt and, on failure, stores a new interval that
 * follows a Fibonacci curve in the attempt count. Most public methods log and swallow exceptions;
 * the existence check, the two getters and GetFibonacciInterval do not.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.EnrollmentResilience
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using VELVEREN.Win32.Agent.Entity;
    using VELVEREN.Win32.Utilities.EventManager;
    using VELVEREN.Win32.Utilities.FeatureHelper;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using VELVEREN.Win32.Utilities.NetworkHelper;
    using Core.Business;
    using Core.Model;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Common;

    /// <inheritdoc/>
    public class EnrollmentResilienceBusiness : IEnrollmentResilienceBusiness
    {
        private readonly IHelper helper;
        private readonly IDateTimeProvider dateTimeProvider;
        private readonly IDeviceActionQueueBusiness deviceActionQueueBusiness;
        private readonly INetworkHelper networkHelper;
        private readonly IHandleEnrollment enrollmentHandler;
        private readonly IEventManager eventManager;
        private readonly ILogger<EnrollmentResilienceBusiness> logger;
        private readonly IFeatureHelper featureHelper;

        /// <summary>
        /// Initializes a new instance of the <see cref="EnrollmentResilienceBusiness"/> class.
        /// </summary>
        /// <param name="helper">Helper</param>
        /// <param name="deviceActionQueueBusiness">Device Action Queue Business</param>
        /// <param name="dateTimeProvider">Date Time Provider</param>
        /// <param name="networkHelper">Network Helper</param>
        /// <param name="enrollmentHandler">Enrollment Handler</param>
        /// <param name="eventManager">Event Manager</param>
        /// <param name="logger">Logger</param>
        /// <param name="featureHelper">Feature helper</param>
        public EnrollmentResilienceBusiness(
            IHelper helper,
            IDeviceActionQueueBusiness deviceActionQueueBusiness,
            IDateTimeProvider dateTimeProvider,
            INetworkHelper networkHelper,
            IHandleEnrollment enrollmentHandler,
            IEventManager eventManager,
            ILogger<EnrollmentResilienceBusiness> logger,
            IFeatureHelper featureHelper)
        {
            this.deviceActionQueueBusiness = deviceActionQueueBusiness;
            this.helper = helper;
            this.dateTimeProvider = dateTimeProvider;
            this.networkHelper = networkHelper;
            this.enrollmentHandler = enrollmentHandler;
            this.eventManager = eventManager;
            this.logger = logger;
            this.featureHelper = featureHelper;
        }

        /// <inheritdoc/>
        public async Task SeedEnrollmentResilienceDeviceQueueActionAsync()
        {
            try
            {
                // Entries are matched by the enum name of the action type, the same string written
                // when seeding below.
                var existingCommandInQueue = (await this.deviceActionQueueBusiness.GetAllCommandsInQueueAsync().ConfigureAwait(false))
                    .Where(c => c.ActionType == QueueActionType.EnrollmentResilience.ToString());

                // Seeding happens only when no entry exists, so repeated calls keep the existing
                // attempt history and interval instead of resetting them.
                if (!existingCommandInQueue.Any())
                {
                    // The initial interval is drawn at random between 180 and 360 and counted from
                    // now, which is stored as LastExecutionTime.
                    await this.deviceActionQueueBusiness.UpdateAttemptCountOrAddDeviceCommandQueueAsync(new DeviceActionQueueModel
                    {
                        ActionType = QueueActionType.EnrollmentResilience.ToString(),
                        LastExecutionTime = this.dateTimeProvider.Now,
                        Interval = this.helper.GenerateRandomNumber(180, 360)
                    }).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so a seeding error does not reach the caller.
                this.logger.LogError($"Failed to Seed Enrollment Resilience Device Queue");
                this.logger.LogError(ex, $"{nameof(this.SeedEnrollmentResilienceDeviceQueueActionAsync)}");
            }
        }

        /// <inheritdoc/>
        public async Task<bool> CheckEnrollmentResilienceDeviceQueueActionExistsAsync()
        {
            // Unlike the seed and remove methods, errors from the queue lookup are not caught here
            // and propagate to the caller.
            var existingCommandInQueue = (await this.deviceActionQueueBusiness.GetAllCommandsInQueueAsync().ConfigureAwait(false))
                .Where(c => c.ActionType == QueueActionType.EnrollmentResilience.ToString());

            if (existingCommandInQueue.Any())
            {
                return true;
            }
            else
            {
                this.logger.LogDebug($"Enrollment resilience Device Queue Action Doesn't exist");
                return false;
            }
        }

        /// <inheritdoc/>

        public async Task<int> GetCommandTriggerIntervalAsync()
        {
            var intervalModel = (await this.deviceActionQueueBusiness.GetAllCommandsInQueueAsync().ConfigureAwait(false))
                .FirstOrDefault(item => item.ActionType == QueueActionType.EnrollmentResilience.ToString());

            // With no entry, a fresh random value in the seeding range is returned but not stored,
            // so successive calls can return different numbers until an entry exists.
            return intervalModel != default ? intervalModel.Interval : this.helper.GenerateRandomNumber(180, 360);
        }

        /// <inheritdoc/>
        public async Task<DateTime?> GetCommandLastExecutionTimeAsync()
        {
            var commandsInQueue = (await this.deviceActionQueueBusiness.GetAllCommandsInQueueAsync().ConfigureAwait(false))
                .FirstOrDefault(item => item.ActionType == QueueActionType.EnrollmentResilience.ToString());

            // Returns null when no EnrollmentResilience entry exists.
            return commandsInQueue?.LastExecutionTime;
        }

        /// <inheritdoc/>
        public async Task RemoveEnrollmentResilienceDeviceActionQueueAsync()
        {
            try
            {
                var enrollmentResilienceCommandAction = (await this.deviceActionQueueBusiness.GetAllCommandsInQueueAsync().ConfigureAwait(false))
                    .Where(c => c.ActionType == QueueActionType.EnrollmentResilience.ToString());

                if (enrollmentResilienceCommandAction.Any())
                {
                    // Every matching entry is removed, not just the first. A failure part-way
                    // leaves the remaining entries in place and is only logged.
                    foreach (var item in enrollmentResilienceCommandAction)
                    {
                        await this.deviceActionQueueBusiness.RemoveCommandFromQueueAsync(item).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError($"Failed to remove Enrollment resilience Job from device action queue");
                this.logger.LogError(ex, $"{nameof(this.RemoveEnrollmentResilienceDeviceActionQueueAsync)}");
            }
        }

        /// <inheritdoc/>
        public void InsertEventToEventManager(EventType eventType)
        {
            try
            {
                // At most one job per event type is kept. If an EnrollmentResilience job of this
                // type is already registered, nothing is added, so repeated logons or network
                // events do not stack up.
                if (this.eventManager.GetAllJobFromEventManger().Where(x => x.JobType == JobType.EnrollmentResilience && x.EventType == eventType).Any())
                {
                    this.logger.LogDebug("{eventType} event already exists", eventType);
                    return;
                }

                // All delays below are offsets from this single reading of Now.
                var currentUtcTime = this.dateTimeProvider.Now;

                // Event types without a case match nothing in the switch, so no job is added for
                // them.
                switch (eventType)
                {
                    case EventType.EnrollmentResilienceImmediateEvent:
                        // The immediate event is due at once, with execution time equal to now.
                        var executionTime = currentUtcTime;
                        this.eventManager.AddJobToEventManager(new EventManagerModel
                        {
                            JobType = JobType.EnrollmentResilience,
                            EventType = EventType.EnrollmentResilienceImmediateEvent,
                            ExecutionTime = executionTime
                        });
                        this.logger.LogInformation("Scheduled Event Enrollment resilience is scheduled at {executionTime} ", executionTime);
                        break;
                    case EventType.NetworkChangeImmediate:
                        // While a cool-off job is registered, network-change events are ignored.
                        // This case does not add the cool-off job itself; only a
                        // NetworkChangeCoolOff call does that.
                        if (!this.IsNetworkChangeCoolOffEventExists())
                        {
                            // The delay is a random 60 to 150 seconds; for example, a draw of 90
                            // schedules the job at now plus 1.5 minutes.
                            var nextExecutionTime = currentUtcTime.AddSeconds(this.helper.GenerateRandomNumber(60, 150));
                            this.eventManager.AddJobToEventManager(new EventManagerModel
                            {
                                JobType = JobType.EnrollmentResilience,
                                EventType = EventType.NetworkChangeImmediate,
                                ExecutionTime = nextExecutionTime
                            });
                            this.logger.LogInformation("Network Change Immediate Event Enrollment resilience is scheduled at {executionTime} ", nextExecutionTime);
                        }
                        else
                        {
                            this.logger.LogDebug("Network cool off event lists.");
                        }

                        break;
                    case EventType.NetworkChangeCoolOff:
                        // The cool-off window is a fixed 45 minutes. When its job fires,
                        // ProcessEnrollmentResilienceAsync returns at once, so its effect here is
                        // to make IsNetworkChangeCoolOffEventExists true while it is registered.
                        var networkCoolOffExecutionTime = currentUtcTime.AddMinutes(45);
                        this.eventManager.AddJobToEventManager(new EventManagerModel
                        {
                            JobType = JobType.EnrollmentResilience,
                            EventType = EventType.NetworkChangeCoolOff,
                            ExecutionTime = networkCoolOffExecutionTime
                        });
                        this.logger.LogInformation("Network Change cooloff Event Enrollment resilience is scheduled at {executionTime} ", networkCoolOffExecutionTime);
                        break;
                    case EventType.StartUp:
                        // When DeferEnrollmentFeatureFlag can be read and is true, the attempt
                        // runs 30 to 60 seconds from now. If the flag is false or unreadable, the
                        // wait is 1 to 15 minutes instead.
                        var userLogOnTime = this.featureHelper.TryGetFeatureKeyValue<bool>("DeferEnrollmentFeatureFlag", out bool deferEnrollment) && deferEnrollment ? currentUtcTime.AddSeconds(this.helper.GenerateRandomNumber(30, 60)) : currentUtcTime.AddMinutes(this.helper.GenerateRandomNumber(1, 15));
                        this.eventManager.AddJobToEventManager(new EventManagerModel
                        {
                            JobType = JobType.EnrollmentResilience,
                            EventType = EventType.StartUp,
                            ExecutionTime = userLogOnTime
                        });
                        this.logger.LogInformation("Session LogOn Event Enrollment resilience is scheduled at {executionTime} ", userLogOnTime);
                        break;
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, $"{nameof(this.InsertEventToEventManager)}");
            }
        }

        /// <inheritdoc/>
        public async Task ProcessEnrollmentResilienceAsync(EventType eventType)
        {
            try
            {
                // A cool-off job firing does no enrollment work and returns before any other
                // check.
                if (eventType == EventType.NetworkChangeCoolOff)
                {
                    this.logger.LogDebug("Network cool off time expired.Removing Network Cool Off event from event Manager");
                    return;
                }

                // Attempts are made only for silent enrollment; any other enrollment type is
                // logged and left alone.
                if (await this.enrollmentHandler.GetEnrollmentTypeAsync().ConfigureAwait(false) == EnrollmentType.Silent)
                {
                    // Without internet the attempt is skipped, and the interval and attempt count
                    // are left as they are.
                    if (!this.networkHelper.IsInternetConnectivityAvailable())
                    {
                        this.logger.LogDebug($"Enrollment Resilience failed due to unavailability of Internet connection... ");
                        return;
                    }

                    this.logger.LogInformation("Processing Enrollment Resilience for event type {eventType}", eventType);
                    // True means enrollment succeeded, and nothing further is done here in that
                    // case.
                    var isEnrollmentSucceeded = await this.enrollmentHandler.LaunchSilentEnrollmentResilienceAsync().ConfigureAwait(false);

                    // On failure, the queue entry gets a new interval chosen from the current
                    // attempt count, which sets when the next try is due.
                    if (!isEnrollmentSucceeded)
                    {
                        // failure
                        await this.UpdateIntervalWithNextSequenceAsync().ConfigureAwait(false);
                        return;
                    }
                }
                else
                {
                    this.logger.LogDebug($"Not a Silent enrollment case to process Enrollment resilience");
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, $"Failed to process Enrollment Resilience");
            }
        }

        /// <inheritdoc/>
        public int GetFibonacciInterval(int attemptCount)
        {
            // Attempts above 9 get a flat day of 86400 seconds. Below that, the range runs from
            // fib(n) to fib(n+1) half-hours in seconds. For example, attemptCount 4 gives fib
            // values 3 and 5, so 5400 to 9000 seconds, and 9 gives 34 and 55, so 61200 to 99000
            // seconds.
            if (attemptCount > 9)
            {
                return 24 * 60 * 60;
            }

            // interval in seconds
            // interval = fib(attempt) * 0.5hrs,fib(attempt+1) *0.5hrs
            return this.helper.GenerateRandomNumber(Fibonacci(attemptCount) * 30 * 60, Fibonacci(attemptCount + 1) * 30 * 60);
        }

        /// <summary>
        /// Computes Fibonacci numbers iteratively with fib(0)=0 and fib(1)=1. For n=5 the loop runs
        /// for i=2 to 5 and produces 1, 2, 3, 5. Any n below 2 other than 0, including negatives,
        /// skips the loop and returns 1.
        /// </summary>
        private static int Fibonacci(int n)
        {
            const int PreviousTerm = 0;
            const int CurrentTerm = 1;
            if (n == 0)
            {
                return PreviousTerm;
            }
            else
            {
                int prevTerm = PreviousTerm, currentTerm = CurrentTerm;
                for (int i = 2; i <= n; ++i)
                {
                    int sumOfTerms = prevTerm + currentTerm;
                    prevTerm = currentTerm;
                    currentTerm = sumOfTerms;
                }

                return currentTerm;
            }
        }

        /// <summary>
        /// True while an EnrollmentResilience cool-off job is registered in the event manager,
        /// whatever its execution time.
        /// </summary>
        private bool IsNetworkChangeCoolOffEventExists()
        {
            return this.eventManager.GetAllJobFromEventManger().Any(list => list.JobType == JobType.EnrollmentResilience && list.EventType == EventType.NetworkChangeCoolOff);
        }

        private async Task UpdateIntervalWithNextSequenceAsync()
        {
            var commands = await this.deviceActionQueueBusiness.GetAllCommandsInQueueAsync().ConfigureAwait(false);
            // List.Find returns null when no entry exists, so the attempt count falls back to 0.
            var jobInfo = commands.Find(item => item.ActionType == QueueActionType.EnrollmentResilience.ToString());
            var attemptCount = jobInfo?.AttemptCount ?? 0;
            // Counts 0 and 1 get 900 to 1800 seconds instead of the Fibonacci range, which for 0
            // would start at zero. From 2 on the Fibonacci range applies; for example, 2 gives
            // fib(2)=1 and fib(3)=2, so 1800 to 3600 seconds.
            var interval = attemptCount == 0 || attemptCount == 1 ? this.helper.GenerateRandomNumber(900, 1800) : this.GetFibonacciInterval(attemptCount); // timeinterval is seconds
            var lastExecutionTime = this.dateTimeProvider.Now;

            // The attempt count above is read before this update, so the log below reports the
            // count the interval was chosen from. LastExecutionTime is reset to now, so the new
            // interval is measured from this failure.
            await this.deviceActionQueueBusiness.UpdateAttemptCountOrAddDeviceCommandQueueAsync(new DeviceActionQueueModel
            {
                ActionType = QueueActionType.EnrollmentResilience.ToString(),
                LastExecutionTime = lastExecutionTime,
                Interval = interval
            }).ConfigureAwait(false);

            this.logger.LogDebug("Last Scheduled Enrollment Resilience Attempt {attemptCount} and at {lastExecutionTime} ", attemptCount, lastExecutionTime);
        }
    }
}
