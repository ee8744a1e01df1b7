using LiteDB;
using System;


namespace Core.Model
{
    /// <summary>
    /// Recurring scheduled entry with its run times and state.
    /// </summary>
    public class SchedulerModel
    {        
        /// <summary>
        /// Int Id is the LiteDB key.
        /// </summary>
        public int Id { get; set; }

        public Guid Uuid { get; set; }

        public string ActionAndContext { get; set; }

        /// <summary>
        /// NextRunTime is expected at LastRunTime plus this many minutes.
        /// </summary>
        public int IntervalInMins { get; set; }

        public DateTime NextRunTime { get; set; }

        public DateTime LastRunTime { get; set; }

        public SchedulerState State { get; set; }

        /// <summary>
        /// StepName and StepScheduleMessageTypeName together tell which step message is retried.
        /// </summary>
        public string StepName { get; set; }

        //MessageType - not special to steps, but only used currently in steps, but added this solely because retry for particular step - requires actual message type. otherwise other messages for same step might replay messages
        public string StepScheduleMessageTypeName { get; set; }
    }

}
