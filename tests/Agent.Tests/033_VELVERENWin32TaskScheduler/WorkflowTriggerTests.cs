using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Models;
using Core.Model;
using LanvaRen.UEM.WorkflowEngine.Entity;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.TaskScheduler.Workflow.Triggers;
using VELVEREN.Win32.Utilities.EventManager;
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

        [Fact]
        public async Task ADeviceStateEventNoWorkflowWaitsFor_DoesNotHoldBackTheLogonEventAfterIt()
        {
            var jobs = new List<EventManagerModel>
            {
                new EventManagerModel { JobType = JobType.Trigger, EventType = EventType.DeviceStateChange, EventData = "Compliant", ExecutionTime = DateTime.Now.AddMinutes(-2) },
                new EventManagerModel { JobType = JobType.Trigger, EventType = EventType.Logon, ExecutionTime = DateTime.Now.AddMinutes(-1) },
            };
            var triggered = new TaskCompletionSource<TriggerEvent>();
            var manager = EnrolledStart.Build<WorkflowEventTriggerManager>((name, args) =>
            {
                lock (jobs)
                {
                    switch (name)
                    {
                        case "GetAllJobFromEventManger":
                            return jobs.ToList();
                        case "RemoveEventFromEventManager":
                            jobs.RemoveAll(j => j.JobType == (JobType)args[0] && j.EventType == (EventType)args[1] && j.EventData == (string)args[2]);
                            return null;
                        case "LoadAllConfigAsync":
                            return new WorkflowConfig[0];
                        case "TriggerAllWorkflowsForEventAsync":
                            triggered.TrySetResult((TriggerEvent)args[0]);
                            return null;
                        default:
                            return null;
                    }
                }
            });

            using (var cancellation = new CancellationTokenSource())
            {
                var loop = manager.StartEventManagerAsync(Device, TimeSpan.FromMilliseconds(10), cancellation.Token);
                await Task.WhenAny(triggered.Task, Task.Delay(TimeSpan.FromSeconds(10)));
                cancellation.Cancel();
                await loop;
            }

            Assert.True(triggered.Task.IsCompleted, "The logon event's workflows were not triggered.");
            Assert.Equal(TriggerEvent.Login, triggered.Task.Result);
        }
    }
}
