/*
 * Root of the tenant branding JSON. It nests one object per screen area (navigation bar, body,
 * dark mode, tab bar and browser tab bar), plus the company logo string and a Customized flag.
 */
using Newtonsoft.Json;
using EvviNo.Hub.Sdk.GreenBox.DataContract;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    public class BrandingResource
    {
        [JsonProperty("companyLogo")]
        public string CompanyLogo { get; set; }

        [JsonProperty("navigationBar")] 
        public NavigationBar NavigationBar { get; set; }

        [JsonProperty("body")]
        public Body Body { get; set; }

        [JsonProperty("darkModeBranding")]
        public DarkModeBranding DarkModeBranding { get; set; }

        [JsonProperty("tabBar")]
        public TabBar TabBar { get; set; }

        [JsonProperty("browserTabBar")]
        public BrowserTabBar BrowserTabBar { get; set; }

        [JsonProperty("customized")]
        public bool Customized { get; set; }
    }

    /// <summary>
    /// Names shown in the browser tab bar; both stay null when the JSON leaves them out.
    /// </summary>
    public class BrowserTabBar
    {
        [JsonProperty("companyName")]
        public string CompanyName { get; set; }

        [JsonProperty("productName")]
        public string ProductName { get; set; }
    }
}
