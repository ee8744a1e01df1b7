/*
 * Carries brand and company names, favicon and logo URLs, and onboarding button colors. Each
 * JsonProperty name is spelled exactly like its property, so the C# name and the JSON key match.
 */
using Newtonsoft.Json;
using EvviNo.Hub.Sdk.Http.HttpResource;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    public class BrandNameAndImages : IHttpResource
    {
        [JsonProperty("brandName")]
        public string brandName { get; set; }

        [JsonProperty("companyName")]
        public string companyName { get; set; }

        [JsonProperty("favIconUrl")]
        public string favIconUrl { get; set; }

        [JsonProperty("logoUrl")]
        public string logoUrl { get; set; }

        [JsonProperty("onboardScreensBtnBackgroundColor")]
        public string onboardScreensBtnBackgroundColor { get; set; }

        [JsonProperty("onboardScreensBtnForegroundColor")]
        public string onboardScreensBtnForegroundColor { get; set; }
    }
}
