/*
 * One trigger setting of a workflow: its type, event, schedule, device state events and a pause
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.WorkflowEngine.Entity
{
    [ExcludeFromCodeCoverage]
    public class WorkflowTrigger
    {
        public long TriggerId { get; set; }
        public TriggerType TriggerType { get; set; }
        public TriggerEvent TriggerEventValue { get; set; }
        /// <summary>
        /// Marked Obsolete, so any use raises a compiler warning; ScheduleTriggerValueInMins holds
        /// the schedule time in minutes in its place.
        /// </summary>
        [Obsolete("This property is obsolete and please use the \"ScheduleTriggerValueInMins\" for updating schedule trigger time.")]
        public TriggerSchedule TriggerScheduleValue { get; set; }
        public long ScheduleTriggerValueInMins { get; set; }
        public IEnumerable<string> DeviceStateEvents { get; set; }
        public bool IsPaused { get; set; }
    }
}
