/*
 * Body branding settings from JSON. Colors are kept as raw strings with no parsing, and
 * useBackgroundImage is a string rather than a flag, unlike defaultBodyBranding.
 */
using Newtonsoft.Json;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    public class Body
    {
        [JsonProperty("interactiveColor")]
        public string InteractiveColor { get; set; }

        [JsonProperty("backgroundColor")]
        public string BackgroundColor { get; set; }

        [JsonProperty("defaultBodyBranding")]
        public bool DefaultBodyBranding { get; set; }

        [JsonProperty("typeAndIconColor")]
        public string TypeAndIconColor { get; set; }

        [JsonProperty("useBackgroundImage")]
        public string UseBackgroundImage { get; set; }
    }
}
