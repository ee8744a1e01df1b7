using System;
using System.Linq;
using System.Threading.Tasks;
using Agent.Tests.TaskSchedulerEngine;
using Core.Model;
using VELVEREN.Win32.Agent.Entity.TimerThread;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.RebootManagement;
using Xunit;

namespace Agent.Tests.Win32Utilities
{
    /// <summary>
    /// The reboot evaluation on the agent's own timer thread; the stored reboot settings, the notices and the process
    /// start (so no reboot can start) are stand-ins.
    /// </summary>
    public class EvaluateRebootTests
    {
        [Fact]
        public async Task PendingReboot_WithAFutureDeadline_SchedulesItsNoticesAndTheReboot()
        {
            // Never reached: the timers end with the test.
            var deadline = DateTimeOffset.Now.AddDays(3);
            var snooze = DateTimeOffset.Now.AddHours(1);
            Func<string, object[], object> answer = (name, args) =>
                name != "GetSettingsAsync" ? null
                : args[0] as string == "RebootManagement.Deadline" ? new AgentSettingModel { Value = deadline.ToString("o") }
                : args[0] as string == "RebootManagement.Snooze" ? new AgentSettingModel { Value = snooze.ToString("o") }
                : null;
            using (var timerTask = EnrolledStart.Build<TimerTask>(answer))
            {
                var evaluateReboot = EnrolledStart.Build<EvaluateReboot>(answer, timerTask);

                await evaluateReboot.EvaluateAndScheduleRebootsAsync();
                Assert.Equal(2, timerTask.GetThreadCountByEventKey(EventKey.EvaluateReboot));

                // What the first of them runs five minutes on.
                await evaluateReboot.EvaluateAsync();

                Assert.Equal(4, timerTask.GetThreadCountByEventKey(EventKey.RebootNotification));
                Assert.Equal(
                    new[] { snooze, deadline.AddSeconds(-300), deadline.AddMinutes(-15), deadline.AddDays(-2) },
                    Enumerable.Range(3, 4).Select(id => timerTask.GetEventInfoBySubscriptionId(id).DateTime));
            }
        }
    }
}
