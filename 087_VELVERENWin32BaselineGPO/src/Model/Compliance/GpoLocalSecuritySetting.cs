/*
 * Local security setting addressed by section and key, tagged LocalSecurity by its constructor.
 */
using Newtonsoft.Json;

namespace VELVEREN.Win32.BaselineGPO.Model.Compliance
{
    public class GpoLocalSecuritySetting : GpoSetting
    {
        public GpoLocalSecuritySetting() : base(PolicyType.LocalSecurity)
        {
        }

        [JsonProperty("section")]
        public string Section { get; set; }

        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("isRegistry")]
        public bool IsRegistryPolicy { get; set; }

        [JsonProperty("valueType")]
        public string ValueType { get; set; }

        /// <summary>
        /// Typed as object, so Json.NET fills it with whatever token arrives, such as a long, a
        /// string or a JArray.
        /// </summary>
        [JsonProperty("value")]
        public object Value { get; set; }
    }
}
