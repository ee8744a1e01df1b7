/*
 * Trigger for a config bundle, keyed by a long id. It holds the trigger type with its event or
 * scheduler value, a list of device state events and a pause flag.
 */
using LiteDB;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Core.Model
{
    public class WorkflowTriggerModel
    {
        [BsonId]
        public long WorkflowTriggerId { get; set; }

        public string ConfigBundleId { get; set; }

        public string TriggerType { get; set; }

        public string EventTriggerValue { get; set; }

        public string SchedulerTriggerValue { get; set; }

        public List<string> DeviceStateEvents { get; set; }

        public bool IsPaused { get; set; }
    }
}
