using Newtonsoft.Json;

namespace VELVEREN.Win32.AgentHandler.Interrogator.WindowsSecurityInformation;

/// <summary>
/// this json object is to keep track of the tpm device details
/// </summary>
public class ThirdPartyProviderDetails
{
    /// <summary>
    /// Gets or sets third party Provider.
    /// </summary>
    [JsonProperty("ThirdPartyProvider")]
    public string ThirdPartyProvider { get; set; }

    /// <summary>
    /// Gets or sets Third Party Device Identifier.
    /// </summary>
    [JsonProperty("ThirdPartyDeviceIdentifier")]
    public string ThirdPartyDeviceIdentifier { get; set; }
}
