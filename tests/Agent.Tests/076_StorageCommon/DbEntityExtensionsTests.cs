using System;
using System.Collections.Generic;
using System.Linq;
using Core.Model;
using LanvaRen.UEM.TimeWindow.Entities;
using LanvaRen.UEM.WorkflowEngine;
using LanvaRen.UEM.WorkflowEngine.Entity;
using Storage.Common;
using Xunit;

namespace Agent.Tests.StorageCommon
{
    public class DbEntityExtensionsTests
    {
        [Fact]
        public void TimeWindow_RoundTripsThroughItsStoredRow()
        {
            var window = new DeviceTimeWindow { TimeWindowUuid = Guid.NewGuid(), Name = "nights", Version = "3", Type = TimeWindowType.MaintenanceHours, TimeZone = TimeWindowTimeZone.Local };

            var back = window.ToTimeWindowEntity().ToDeviceTimeWindow();

            Assert.Equal(window.TimeWindowUuid, back.TimeWindowUuid);
            Assert.Equal("3", back.Version);
            Assert.Equal(TimeWindowType.MaintenanceHours, back.Type);
            Assert.Empty(back.Schedules);
        }

        [Fact]
        public void TimeWindow_WithNonNumericVersion_IsRefused()
        {
            var window = new DeviceTimeWindow { TimeWindowUuid = Guid.NewGuid(), Version = "v1" };

            Assert.Throws<InvalidCastException>(() => window.ToTimeWindowEntity());
        }

        [Fact]
        public void WorkflowTriggers_RoundTrip_AndAnUnknownEventFallsBack()
        {
            var config = new WorkflowConfig
            {
                ConfigBundleId = Guid.NewGuid(),
                Triggers = new List<WorkflowTrigger>
                {
                    new WorkflowTrigger { TriggerType = TriggerType.Event, TriggerEventValue = TriggerEvent.DeviceStateChange, DeviceStateEvents = new[] { "battery" } },
                    new WorkflowTrigger { TriggerType = TriggerType.Schedule, TriggerEventValue = TriggerEvent.Login, ScheduleTriggerValueInMins = 30, DeviceStateEvents = new[] { "ignored" } },
                },
            };
            var rows = config.ToTriggers().ToList();
            rows.Add(new WorkflowTriggerModel { TriggerType = "bogus", EventTriggerValue = "bogus", SchedulerTriggerValue = "x" });

            var back = rows.ToWorkflowTrigger();

            Assert.Equal(TriggerEvent.DeviceStateChange, back[0].TriggerEventValue);
            Assert.Equal(new[] { "battery" }, back[0].DeviceStateEvents);
            Assert.Null(back[1].DeviceStateEvents);
            Assert.Equal(30, back[1].ScheduleTriggerValueInMins);
            Assert.Equal(TriggerType.None, back[2].TriggerType);
            Assert.Equal(TriggerEvent.Unknown, back[2].TriggerEventValue);
        }

        [Fact]
        public void WorkflowStepStatus_RoundTrips_AndAnEmptyStatusReadsAsNotEvaluated()
        {
            var workflowUuid = Guid.NewGuid();
            var step = new DeviceWorkflowStep { StepUuid = Guid.NewGuid(), DeviceUuid = Guid.NewGuid(), WorkflowUuid = workflowUuid, Status = WorkflowStepStatus.WaitingForTimeWindow };

            var row = step.ToWorkflowStepStatusEntity();
            var back = row.ToDeviceWorkflowStepModel(workflowUuid);
            row.Status = null;

            Assert.Equal(WorkflowStepStatus.WaitingForTimeWindow, back.Status);
            Assert.Equal(step.StepUuid, back.StepUuid);
            Assert.Equal(WorkflowStepStatus.NotEvaluated, row.ToDeviceWorkflowStepModel(workflowUuid).Status);
        }

        [Fact]
        public void GetStatusInfo_OfTextThatIsNoStatusInfo_IsNull()
        {
            Assert.Null("not json".GetStatusInfo());
        }
    }
}
