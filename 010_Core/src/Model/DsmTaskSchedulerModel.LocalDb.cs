/*
 * Stored DSM task scheduler entry holding a scheduler id, a topic name, its current
 * DsmTaskSchedulerState and a content payload.
 */
using Core.Data.Contracts;
using LiteDB;
using System.ComponentModel;

namespace Core.Model
{
    /// <summary>
    /// Scheduler fields besides the ScheduleId key.
    /// </summary>
    public partial class DsmTaskSchedulerModel : AgentBaseModel, IUnique
    {
        /// <summary>
        /// IDCoverter is the TypeConverter used when this id is converted through
        /// System.ComponentModel.
        /// </summary>
        [TypeConverter(typeof(IDCoverter))]
        public string SchedulerId { get; set; }
        public string TopicName { get; set; }
        public DsmTaskSchedulerState CurrentState { get; set; }
        public string Content { get; set; }
    }
}
