using Newtonsoft.Json;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    /// <summary>
    /// Navigation bar colours of the company branding, as strings sent by the service.
    /// </summary>
    public class NavigationBar
    {
        [JsonProperty("backgroundColor")]
        public string BackgroundColor { get; set; }

        [JsonProperty("typeAndIconColor")]
        public string TypeAndIconColor { get; set; }
    }
}
