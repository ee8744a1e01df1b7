namespace EvviNo.Hub.Storage.LiteDB.Migration.DataMigration.Entities
{
    using System;

    /// <summary>
    /// Model class for migration of scheduler data
    /// </summary>
    internal class SchedulerModel
    {
        /// <summary>
        /// Gets or sets id of scheduler
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets action and context of scheduler
        /// </summary>
        public string ActionAndContext { get; set; }

        /// <summary>
        /// Gets or sets interval in minutes
        /// </summary>
        public int IntervalInMins { get; set; }

        /// <summary>
        /// Gets or sets nexttime interval of scheduler
        /// </summary>
        public DateTime NextRunTime { get; set; }

        /// <summary>
        /// Gets or sets last time interval of scheduler
        /// </summary>
        public DateTime LastRunTime { get; set; }

        /// <summary>
        /// Gets or sets scheduler state
        /// </summary>
        public string State { get; set; }

        /// <summary>
        /// Gets or sets scheduler step name
        /// </summary>
        public string StepName { get; set; }

        /// <summary>
        /// Gets or sets scheduler step schedule type name
        /// </summary>
        public string StepScheduleMessageTypeName { get; set; }
    }
}
