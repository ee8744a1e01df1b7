/*
 * GPO setting held in the registry. The public constructor tags it WindowsRegistry. The protected
 * constructor lets the ADMX, firewall and service subclasses keep this shape under their own tags.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VELVEREN.Win32.BaselineGPO.Model.Compliance
{
    public class GPORegistrySetting : GpoSetting
    {
        public GPORegistrySetting() : base(PolicyType.WindowsRegistry) { }

        protected GPORegistrySetting(PolicyType type): base(type) { }

        [JsonProperty("action")]
        [JsonConverter(typeof(StringEnumConverter))]
        public GpoSettingActionType Action { get; set; }

        [JsonProperty("valueType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public RegistryValueKind ValueType { get; set; }

        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("valueName")]
        public string ValueName { get; set; }

        [JsonProperty("value")]
        public object Value { get; set; }

        [JsonProperty("soft")]
        public bool Soft { get; set; }
    }
}
