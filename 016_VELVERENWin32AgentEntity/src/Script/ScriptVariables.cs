/*
 * Script variable with a name, a value and an is_lookup flag that marks the value as a lookup.
 */
namespace VELVEREN.Win32.Agent.Entity.Script
{
    using Newtonsoft.Json;

    public class ScriptVariables
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }

        [JsonProperty("is_lookup")]
        public bool IsLookUpValue { get; set; }
    }
}
