/*
 * Scheduled DSM task keyed by ScheduleId, with an action context, interval in minutes, next and
 * last run times, a state and a message type name.
 */
using System;
using LiteDB;

namespace Core.Model
{
    public partial class DsmTaskSchedulerModel
    {
        [BsonId]
        public string ScheduleId { get; set; }

        public string ActionContext { get; set; }

        public int IntervalInMins { get; set; }

        public DateTime NextRunTime { get; set; }

        public DateTime LastRunTime { get; set; }

        public DsmTaskSchedulerState State { get; set; }

        public string ScheduleMessageTypeName { get; set; }
    }
}
