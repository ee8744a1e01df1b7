/*
 * Runs a caller-supplied async action repeatedly on one System.Timers.Timer. Its period is the
 * configured interval plus a random number of seconds. Scheduling sets the period, replaces any
 * earlier Elapsed handler with one that wraps the new action, and starts the timer. Rescheduling
 * stops the timer first and then schedules again. The jitter is drawn once per scheduling call, so
 * every tick of one schedule uses the same period.
 */
namespace LanvaRen.UEM.WorkflowEngine.Timer
{
    using LanvaRen.UEM.WorkflowEngine.Enums;
    using LanvaRen.UEM.WorkflowEngine.Interfaces;
    using LanvaRen.UEM.WorkflowEngine.Models;
    using global::Microsoft.Extensions.Logging;
    using System;
    using System.Threading.Tasks;
    using System.Timers;

    internal class ScheduleTimerTask : IScheduleTimerTask
    {
        /// <summary>
        /// Static, so all instances share one random sequence for their jitter.
        /// </summary>
        private static readonly Random Randomness = new Random();

        private readonly Timer timer;

        private readonly ILogger<ScheduleTimerTask> logger;

        /// <summary>
        /// Kept so the previous handler can be detached. Without it, each reschedule would add
        /// another handler and the action would run once for every past scheduling call.
        /// </summary>
        private ElapsedEventHandler elapsedHandler;

        public ScheduleTimerTask(ILogger<ScheduleTimerTask> logger)
        {
            this.logger = logger;
            this.timer = new Timer();
        }

        public Task ScheduleTimerAsync(
            ScheduleTimerConfiguration timerInput,
            Func<Task> schedulerActionMethod)
        {
            this.timer.Interval = this.GetRandomInterval(timerInput);
            this.timer.AutoReset = true;
            this.timer.Enabled = true;
            if (this.elapsedHandler != null)
            {
                this.timer.Elapsed -= this.elapsedHandler;
            }

            this.elapsedHandler =
                new ElapsedEventHandler(
                    async (object sender, ElapsedEventArgs e) =>
                    {
                        // Exceptions from the action are logged here because the handler is an
                        // async void delegate, so an unhandled exception would not reach any
                        // caller.
                        if (schedulerActionMethod != null)
                        {
                            try
                            {
                                await schedulerActionMethod.Invoke().ConfigureAwait(false);
                            }
                            catch (Exception ex)
                            {
                                this.logger.LogError(ex, "Scheduled timer action failed");
                            }
                        }
                    });
            this.timer.Elapsed += this.elapsedHandler;

            this.timer.Start();

            return Task.CompletedTask;
        }

        public async Task RescheduleTimerAsync(
            ScheduleTimerConfiguration timerInput,
            Func<Task> schedulerActionMethod)
        {
            this.logger.LogInformation("Rescheduling the timer with interval {interval}", timerInput.Interval);

            await this.StopTimerAsync().ConfigureAwait(false);
            await this.ScheduleTimerAsync(timerInput, schedulerActionMethod).ConfigureAwait(false);
        }

        public Task StopTimerAsync()
        {
            if (this.IsTimerRunning())
            {
                this.timer.Enabled = false;
                this.timer.Stop();
            }

            return Task.CompletedTask;
        }

        public bool IsTimerRunning()
        {
            return this.timer.Enabled;
        }

        private double GetRandomInterval(ScheduleTimerConfiguration timerInput)
        {
            double milliseconds = this.GetIntervalInMilliSeconds(timerInput.Interval, timerInput.RecurrenceIntervalUnit);

            int startRange = timerInput.RandomValueRangeStart;
            int endRange = timerInput.RandomValueRangeEnd;

            // Divided the total random range by 2. This will help with spreading the random value among multiple task evenly.
            int middleOfTaskRandomRange = startRange + ((endRange - startRange) / 2);
            // Splits the jitter range at its midpoint. Example: start 0 and end 60 give a middle
            // of 30. The lower bound is then drawn from 0 to 29, the upper bound from 31 to 59,
            // and the final value between those two, with the upper bound excluded.
            int firstHalfStartRange = middleOfTaskRandomRange == 0 ? 0 : Randomness.Next(startRange, middleOfTaskRandomRange);
            // When both ends are 0, every draw is 0, so the period is the plain interval.
            int secondHalfEndRange = endRange == 0 ? 0 : Randomness.Next(Math.Min(middleOfTaskRandomRange + 1, endRange), endRange);
            var randomValue = Randomness.Next(firstHalfStartRange, secondHalfEndRange);

            // The jitter is in seconds. For 5 minutes with a jitter of 20, the period is 300000 +
            // 20000 = 320000 ms.
            return milliseconds + randomValue * 1000;
        }

        private double GetIntervalInMilliSeconds(double interval, RecurrenceIntervalUnit recurrence)
        {
            double milliSecond;
            // None and any unknown unit give 0 milliseconds, leaving only the jitter as the
            // period.
            switch (recurrence)
            {
                case RecurrenceIntervalUnit.MilliSeconds:
                    milliSecond = interval;
                    break;
                case RecurrenceIntervalUnit.Seconds:
                    milliSecond = interval * 1000;
                    break;
                case RecurrenceIntervalUnit.Minutes:
                    milliSecond = interval * 1000 * 60;
                    break;
                case RecurrenceIntervalUnit.Hour:
                    milliSecond = interval * 1000 * 60 * 60;
                    break;
                case RecurrenceIntervalUnit.Day:
                    milliSecond = interval * 1000 * 60 * 60 * 24;
                    break;
                case RecurrenceIntervalUnit.None:
                default:
                    milliSecond = 0;
                    break;
            }

            return milliSecond;
        }
    }
}
