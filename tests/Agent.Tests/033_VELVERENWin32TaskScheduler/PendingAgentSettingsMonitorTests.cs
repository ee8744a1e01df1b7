using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;
using VELVEREN.Win32.TaskScheduler.AgentSettingsChanged;
using VELVEREN.Win32.Utilities;
using Xunit;

namespace Agent.Tests.TaskSchedulerEngine
{
    public class PendingAgentSettingsMonitorTests
    {
        [Fact]
        public async Task SettingsPendingAgain_AfterAnAttemptSavedThem_AreFetchedAgain()
        {
            var pending = true;
            var attempts = new List<Func<Task>>();
            using (var start = new EnrolledStart())
            {
                EnrolledStart.Build<PendingAgentSettingsMonitor>((name, args) =>
                {
                    switch (name)
                    {
                        case "GetSettingsAsync":
                            return new AgentSettingModel { Value = pending.ToString() };
                        case "Subscribe":
                            attempts.Add((Func<Task>)args[3]);
                            return attempts.Count;
                        default:
                            return null;
                    }
                }, start);

                await start.Raise(new[] { Win32AgentEvent.ConfigurationChangedEvent });
                pending = false;
                await Assert.Single(attempts)();

                pending = true;
                await start.Raise(new[] { Win32AgentEvent.ConfigurationChangedEvent });
            }

            Assert.Equal(2, attempts.Count);
        }
    }
}
