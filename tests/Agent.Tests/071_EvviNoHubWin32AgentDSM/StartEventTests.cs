using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Agent.Tests.TaskSchedulerEngine;
using EvviNo.Hub.Win32Agent.DSM.Deem;
using EvviNo.Hub.Win32Agent.DSM.EventPublisher;
using EvviNo.Hub.Win32Agent.DSM.StatusFlusher;
using Xunit;

namespace Agent.Tests.Dsm
{
    /// <summary>
    /// The DSM services the engine loads with its later round, at an enrolled agent's start.
    /// </summary>
    public class StartEventTests
    {
        [Fact]
        public async Task TheDeemMonitorTheEventLogsAndTheStatusFlusher_StartOnceOnTheEventsTheyAreLoadedFor()
        {
            var calls = new List<string>();
            using (var start = new EnrolledStart())
            {
                Func<string, object[], object> answer = (name, args) =>
                {
                    calls.Add(name);
                    return name == "GetStoredPolicyIdAsync" ? Guid.NewGuid() : name == "GetFeatureKeyValue" ? (object)true : null;
                };
                EnrolledStart.Build<DeemHealthMonitorStartup>(answer, start);
                EnrolledStart.Build<EventLogPublisher>(answer, start);
                EnrolledStart.Build<DeploymentStatusFlusher>(answer, start);

                await start.Raise(EnrolledStart.FromTheLaterRound);
            }

            Assert.Equal(1, calls.Count(c => c == "EnsureMonitorStarted"));
            Assert.Equal(1, calls.Count(c => c == "SubscribeAsyncFromTime")); // the event logs' reporting timer
            Assert.Equal(1, calls.Count(c => c == "FlushPendingStatusAsync"));
        }
    }
}
