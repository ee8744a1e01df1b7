/*
 * Abstract base for scheduler execution results that holds the device, user and tenant UUIDs and
 * the schedule ID.
 */
using System;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.Scheduler
{
    public abstract class TaskSchedulerExecutionResult
    {
        public Guid DeviceUuid { get; set; }

        public Guid UserUuid { get; set; }

        public Guid TenantUuid { get; set; }

        public string ScheduleId { get; set; }
    }
}
