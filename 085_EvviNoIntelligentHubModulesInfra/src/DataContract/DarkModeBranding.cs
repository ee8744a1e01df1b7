/*
 * Dark-mode counterpart of the body branding, with its own company logo. Its colors and
 * useBackgroundImage value are raw strings, and the blank lines after the attributes change
 * nothing.
 */
using Newtonsoft.Json;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    public class DarkModeBranding
    {
        [JsonProperty("companyLogo")]
        public string CompanyLogo { get; set; }

        [JsonProperty("interactiveColor")]

        public string InteractiveColor { get; set; }

        [JsonProperty("backgroundColor")]

        public string BackgroundColor { get; set; }

        [JsonProperty("typeAndIconColor")]

        public string TypeAndIconColor { get; set; }

        [JsonProperty("useBackgroundImage")]

        public string UseBackgroundImage { get; set; }
    }
}
