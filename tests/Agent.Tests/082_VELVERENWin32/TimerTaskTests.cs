using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using VELVEREN.Win32.Agent.Entity.TimerThread;
using VELVEREN.Win32.Utilities;
using Xunit;

namespace Agent.Tests.Win32Utilities
{
    /// <summary>
    /// The agent's timer tasks (<see cref="ITimerTask"/>): recurring subscriptions and the weekly schedule rule.
    /// </summary>
    public class TimerTaskTests
    {
        /// <summary>
        /// Windows' suspend/resume notification (Powrprof) stands outside Mono: this one never fires.
        /// </summary>
        private class NoPowerEvents : ISuspendResumeNotificationWrapper
        {
            public event SuspendResumeNotificationWrapper.DeviceNotifyCallbackRoutine SuspendResumeNotificationUpdated { add { } remove { } }

            public void Dispose()
            {
            }
        }

        private static TimerTask NewTimerTask() => new TimerTask(NullLogger<TimerTask>.Instance, new NoPowerEvents());

        // The recurrence under the name a caller uses.
        private static Recurrence Named(string name) => (Recurrence)Enum.Parse(typeof(Recurrence), name);

        [Fact]
        public async Task Subscription_RunsEveryInterval_UntilUnsubscribed()
        {
            using (var timerTask = NewTimerTask())
            {
                var runs = 0;
                var id = timerTask.Subscribe(EventKey.General, 50, Recurrence.MilliSeconds, () => Task.FromResult(Interlocked.Increment(ref runs)));

                await Task.Delay(600);
                Assert.True(runs >= 2, $"ran {runs} times");
                Assert.Equal(1, timerTask.GetThreadCountByEventKey(EventKey.General));

                Assert.True(timerTask.Unsubscribe(id));
                await Task.Delay(150);
                var afterStop = runs;
                await Task.Delay(300);
                Assert.Equal(afterStop, runs);
                Assert.Null(timerTask.GetEventInfoBySubscriptionId(id));
            }
        }

        [Theory]
        [InlineData("DAILY", 360, 360 * 60)]           // the CB launcher check, every sample interval (minutes)
        [InlineData("EveryMin", 120, 120)]             // DSM tasks, every IntervalInMins * 60
        [InlineData("FrequencyInterval", 120, 120)]    // workflow schedule triggers, every ScheduleTriggerValueInMins * 60
        [InlineData("OnceInSeconds", 120, 120)]        // workflow steps, "every {Interval} seconds until it is finished"
        [InlineData("NumberOfRepeats", 1, 3600)]       // the user status migration, retried as the profile status one (hours)
        public void ACallersPeriod_IsInTheUnitOfTheIntervalItPasses(string recurrence, int interval, int seconds)
        {
            using (var timerTask = NewTimerTask())
            {
                // From a past time the next run comes one period from now.
                var id = timerTask.SubscribeFromExactTime(EventKey.General, DateTimeOffset.UtcNow.AddMinutes(-1), interval, Named(recurrence), () => { });

                var next = timerTask.GetEventInfoBySubscriptionId(id).DateTime - DateTimeOffset.UtcNow;
                Assert.InRange(next.TotalSeconds, seconds - 5, seconds);
            }
        }

        [Theory]
        [InlineData("EveryTimeSpan")]          // the pending agent settings' next attempt
        [InlineData("CustomSchduleFromTime")]  // a BitLocker custom suspend window's start and end
        [InlineData("EveryDay")]               // a workflow step's sync message, five minutes on
        public async Task ACallersRunAtATime_RunsOnce(string recurrence)
        {
            using (var timerTask = NewTimerTask())
            {
                var runs = 0;
                var id = timerTask.SubscribeAsyncFromTime(EventKey.General, DateTimeOffset.UtcNow.AddMilliseconds(100), 0, Named(recurrence), () => Task.FromResult(Interlocked.Increment(ref runs)));

                await Task.Delay(600);
                Assert.Equal(1, runs);
                Assert.Null(timerTask.GetEventInfoBySubscriptionId(id));
            }
        }

        [Theory]
        [InlineData(true, 0)]   // a future time on a listed day stays on that day
        [InlineData(false, 2)]  // otherwise the next listed day (Wednesday after Monday)
        public void NextDayOfTheWeek_FollowsTheListedDays(bool considerToday, int expectedDays)
        {
            using (var timerTask = NewTimerTask())
            {
                var monday = DateTimeOffset.UtcNow.Date.AddDays(7 + ((int)DayOfWeek.Monday - (int)DateTimeOffset.UtcNow.DayOfWeek + 7) % 7);
                var start = new DateTimeOffset(monday.AddHours(10), TimeSpan.Zero);

                var next = timerTask.CalculateDateTimeForTheNextDayOfTheWeek(start, new[] { (int)DayOfWeek.Monday, (int)DayOfWeek.Wednesday }, considerToday);

                Assert.Equal(start.AddDays(expectedDays), next);
            }
        }
    }
}
