/*
 * Maps a sensor definition from JSON with snake_case keys: descriptive fields, platform, query and
 * response types, trigger settings, execution context and architecture, script text, timeout and
 * assigned smart groups. Every value is a plain string, int, bool or string sequence, so no enum
 * parsing happens when it is deserialized.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace VELVEREN.Win32.Agent.Entity.DeviceSensors
{
    public class SensorPartialDefinition
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("is_read_only")]
        public bool IsReadOnly { get; set; }

        [JsonProperty("organization_group_uuid")]
        public string OrganizationUuid { get; set; }

        [JsonProperty("platform")]
        public string Platform { get; set; }

        [JsonProperty("query_type")]
        public string QueryType { get; set; }

        [JsonProperty("query_response_type")]
        public string QueryResponseType { get; set; }

        [JsonProperty("trigger_type")]
        public string TriggerType { get; set; }

        [JsonProperty("execution_context")]
        public string ExecutionContext { get; set; }

        [JsonProperty("execution_architecture")]
        public string ExecutionArchitecture { get; set; }

        [JsonProperty("script_data")]
        public string ScriptData { get; set; }

        [JsonProperty("timeout")]
        public int Timeout { get; set; }

        /// <summary>
        /// Event triggers arrive as a list of names, while the schedule trigger below is a single
        /// string.
        /// </summary>
        [JsonProperty("event_trigger")]
        public IEnumerable<string> EventTrigger { get; set; }

        [JsonProperty("schedule_trigger")]
        public string ScheduleTrigger { get; set; }

        [JsonProperty("assigned_smart_groups")]
        public IEnumerable<string> AssignedSmartGroups { get; set; }

        /// <summary>
        /// The JSON key is plain "uuid", while the organisation key maps "organization_group_uuid"
        /// onto OrganizationUuid.
        /// </summary>
        [JsonProperty("uuid")]
        public string SensorUuid { get; set; }
    }
}
