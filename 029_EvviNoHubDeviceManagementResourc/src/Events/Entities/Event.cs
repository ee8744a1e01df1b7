/*
 * One device event as posted by EventsHandler: its type written as the enum name, when it
 * happened, and string data keyed by attribute type.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace EvviNo.Hub.DeviceManagementResources.Events.Entities
{
    public class Event
    {
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [JsonProperty("event_type")]
        public EventType EventType { get; set; }

        [JsonProperty("event_time")]
        public DateTime EventTime { get; set; }

        [JsonProperty("event_data")]
        public Dictionary<DataAttributeType, string> EventData { get; set; }
    }
}
