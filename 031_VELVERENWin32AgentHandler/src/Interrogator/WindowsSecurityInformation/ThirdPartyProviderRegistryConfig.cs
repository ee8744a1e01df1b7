namespace VELVEREN.Win32.AgentHandler.Interrogator.WindowsSecurityInformation
{
    using Newtonsoft.Json;

    /// <summary>
    /// Represents registry configuration for a third-party provider read from settings.
    /// </summary>
    public class ThirdPartyProviderRegistryConfig
    {
        [JsonProperty(PropertyName = "ThirdPartyProvider")]
        public string ThirdPartyProvider { get; set; }

        [JsonProperty(PropertyName = "Registry")]
        public string Registry { get; set; }
    }
}
