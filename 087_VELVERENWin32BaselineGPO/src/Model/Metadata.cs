/*
 * JSON entry describing one GPO file by name and GPOFileType, with a flag that tells whether it
 * holds machine policies.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VELVEREN.Win32.BaselineGPO.Model
{
    public class Metadata
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "type", ItemConverterType = typeof(StringEnumConverter))]
        public GPOFileType Type { get; set; }
        [JsonProperty("hasMachinePolicies")]
        public bool HasMachinePolicies { set; get; }
    }
}
