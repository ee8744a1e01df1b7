using System;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Models;
using Core.Model;
using LanvaRen.UEM.WorkflowEngine.Entity;
using VELVEREN.Win32.TaskScheduler.Workflow.Triggers;
using Xunit;
using Task = System.Threading.Tasks.Task;

namespace Agent.Tests.TaskSchedulerEngine
{
    /// <summary>
    /// The engine's workflow triggers (033): the scheduled ones at the start, the event ones in their loop.
    /// </summary>
    public class WorkflowTriggerTests
    {
        private static readonly DeviceSettings Device = new DeviceSettings { DeviceId = Guid.NewGuid().ToString() };

        [Fact]
        public async Task AtTheStart_OnlyTheScheduleTriggersNotPausedAreScheduled()
        {
            var scheduled = 0;
            var config = new WorkflowConfig
            {
                WorkflowUuid = Guid.NewGuid(),
                Triggers = new[]
                {
                    new WorkflowTrigger { TriggerId = 63001, TriggerType = TriggerType.Schedule, ScheduleTriggerValueInMins = 60 },
                    new WorkflowTrigger { TriggerId = 63002, TriggerType = TriggerType.Schedule, ScheduleTriggerValueInMins = 60, IsPaused = true },
                },
            };
            var manager = EnrolledStart.Build<WorkflowScheduleTriggerManager>((name, args) =>
            {
                switch (name)
                {
                    case "LoadAllConfigAsync":
                        return new[] { config };
                    case "LoadAllAsync":
                        return new WorkflowTriggerSchedulerModel[0];
                    case "SubscribeAsyncFromTime":
                        return ++scheduled;
                    default:
                        return null;
                }
            });

            await manager.InitScheduledAndEventTriggersAsync(Device);

            Assert.Equal(1, scheduled);
        }
    }
}
