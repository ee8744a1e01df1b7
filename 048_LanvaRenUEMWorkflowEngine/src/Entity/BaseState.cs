/*
 * Abstract base of the workflow states: each subclass fixes Type, which is written as its enum
 * name, and JSON for the whole type goes through StateConverter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace LanvaRen.UEM.WorkflowEngine.Entity
{
    [JsonConverter(typeof(StateConverter))]
    public abstract class BaseState
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public abstract StateType Type { get; }

        [JsonIgnore]
        public Guid Uuid { get; set; }

        public string Comment { get; set; }

        public string Next { get; set; }

        public bool? End { get; set; }
    }
}
