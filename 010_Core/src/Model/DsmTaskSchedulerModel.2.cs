using Core.Data.Contracts;
using LiteDB;
using System.ComponentModel;

namespace Core.Model
{
    /// <summary>
    /// SchedulerId is the key, so one scheduler id holds a single record whatever its message type.
    /// </summary>
    public class DsmTaskSchedulerModel : AgentBaseModel, IUnique
    {
        [BsonId]
        [TypeConverter(typeof(IDCoverter))]
        public string SchedulerId { get; set; }
        public string ScheduleMessageTypeName { get; set; }
        public string TopicName { get; set; }
        /// <summary>
        /// Holds one of the persisted DsmTaskSchedulerState values.
        /// </summary>
        public DsmTaskSchedulerState CurrentState { get; set; }
        public string Content { get; set; }
    }
}
