using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Agent.Tests.DorriVel;
using Agent.Tests.TaskSchedulerEngine;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.DSM;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using Microsoft.Extensions.DependencyInjection;
using VELVEREN.Win32.Agent.Entity.TimerThread;
using VELVEREN.Win32.TaskScheduler.Dsm;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using VELVEREN.Win32.Utilities.FeatureHelper;
using Xunit;

namespace Agent.Tests.Dsm
{
    /// <summary>
    /// The desired-state syncs after enrollment on the agent's own timer thread; the settings, the feature flags and
    /// the desired-state sync are stand-ins.
    /// </summary>
    public class DsmSchedulerTests
    {
        [Fact]
        public async Task EnrollmentSyncs_RunOneTimerAtATime_AndEndAfterTheThirteenthTry()
        {
            var syncs = 0;
            Func<string, object[], object> answer = (name, args) =>
            {
                if (name == "SyncEntitlementAsync")
                {
                    Interlocked.Increment(ref syncs);
                    return Result.Ok(new ResourcesResponse());
                }

                return name == "GetFeatureKeyValue" ? (object)true : null;
            };
            using (var timerTask = EnrolledStart.Build<TimerTask>(answer))
            using (var services = new ServiceCollection()
                .AddSingleton(StandIn<IDeviceSettingsProvider>.Of(answer))
                .AddSingleton(StandIn<IFeatureHelper>.Of(answer))
                .AddSingleton(StandIn<IEntitlementSynchronizer>.Of(answer))
                .BuildServiceProvider())
            {
                await EnrolledStart.Build<DsmScheduler>(answer, timerTask, services).SchedulePostEnrollmentAsync();

                var minutes = new List<int>();
                for (var id = 1; timerTask.GetThreadCountByEventKey(EventKey.DirectSkuManagement) > 0; id++)
                {
                    Assert.Equal(1, timerTask.GetThreadCountByEventKey(EventKey.DirectSkuManagement));
                    var due = timerTask.GetEventInfoBySubscriptionId(id);
                    minutes.Add((int)Math.Round((due.DateTime - DateTimeOffset.UtcNow).TotalMinutes));

                    // The try's time has come: its timer is set again for now.
                    due.DateTime = DateTimeOffset.UtcNow;
                    timerTask.UpdateEventTimeInterval(EventKey.DirectSkuManagement, due.RecurrenceInterval);
                    for (var wait = 0; wait < 50 && timerTask.GetEventInfoBySubscriptionId(id) != null; wait++)
                    {
                        await Task.Delay(100);
                    }

                    Assert.Null(timerTask.GetEventInfoBySubscriptionId(id));
                    Assert.Equal(id, syncs);
                }

                Assert.Equal(new[] { 2, 3, 5, 8, 13, 15, 15, 15, 15, 15, 15, 15, 15 }, minutes);
            }
        }
    }
}
