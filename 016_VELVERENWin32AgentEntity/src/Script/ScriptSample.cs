/*
 * Record of one script run, sent as JSON: script uuid, version and name, return code, log guid, an
 * execution time stamp as a long, duration as a double, status text and the name-value pairs of
 * the variables used.
 */
namespace VELVEREN.Win32.Agent.Entity.Script
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    public class ScriptSample
    {
        [JsonProperty("script_uuid")]
        public string ScriptUuid { get; set; }

        [JsonProperty("version")]
        public string ScriptVersion { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("return_code")]
        public int ReturnCode { get; set; }

        [JsonProperty("log_uuid")]
        public Guid LogUuid { get; set; }

        [JsonProperty("executed_at")]
        public long LastExecutedTimeStamp { get; set; }

        [JsonProperty("execution_time")]
        public double ExecutionTime { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("variables_info")]
        public List<ScriptVariableInfo> ScriptVariableInfo { get; set; }
    }
}
