/*
 * Wraps the JSON scripts array as a list of Script objects.
 */
namespace VELVEREN.Win32.Agent.Entity.Script
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public class ScriptDefinitionPayload
    {
        [JsonProperty("scripts")]
        public List<Script> Script { get; set; }
    }
}
