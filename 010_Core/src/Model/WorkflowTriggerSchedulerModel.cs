/*
 * Last time each workflow trigger fired, keyed by WorkflowTriggerId.
 */
using LiteDB;
using System;

namespace Core.Model
{
    public class WorkflowTriggerSchedulerModel
    {
        [BsonId]
        public long WorkflowTriggerId { get; set; }

        public DateTime LastTriggerTime { get; set; }
    }
}
