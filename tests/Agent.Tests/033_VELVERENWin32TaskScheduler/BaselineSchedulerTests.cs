using System.Linq;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.TimerThread;
using VELVEREN.Win32.TaskScheduler;
using Xunit;
using Timer = Agent.Tests.DorriVel.Timer;

namespace Agent.Tests.TaskSchedulerEngine
{
    public class BaselineSchedulerTests
    {
        [Fact]
        public async Task TheBaselinesAndTheLgpoCheck_RecurEverySoManySeconds()
        {
            var timer = new Timer();
            using (var start = new EnrolledStart())
            {
                EnrolledStart.Build<BaselineScheduler>((name, args) => name == "GetDataSampleIntervalAsync" ? (object)360 : null, timer, start);

                await start.Raise(EnrolledStart.FromTheLaterRound);
                var baselines = Assert.Single(timer.Subscriptions);
                await baselines.Action();
            }

            // Every sample interval (minutes); the LGPO check from 15 minutes on, doubling up to 4 hours.
            Assert.Equal(new[] { (EventKey.Baseline, 360 * 60, Recurrence.Seconds), (EventKey.Lgpo, 900, Recurrence.Seconds) },
                timer.Subscriptions.Select(s => (s.EventKey, s.RecurrenceInterval, s.Recurrence)));
        }
    }
}
