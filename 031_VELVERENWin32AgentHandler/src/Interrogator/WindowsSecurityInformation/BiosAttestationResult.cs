using Newtonsoft.Json;

namespace VELVEREN.Win32.AgentHandler.Interrogator.WindowsSecurityInformation;

/// <summary>
/// A summary of the BIOS attestation results, this is returned to the server.
/// </summary>
public class BiosAttestationResult {
        
    /// <summary>
    /// These property names must match the keys in the PowerShell script's JSON output and the JSON
    /// sent to the server.
    /// </summary>
    [JsonProperty("BvResult")]
    public bool BvResult {
        get;
        set;
    }
        
    [JsonProperty("BvResultIndicatesTampering")]
    public bool BvResultIndicatesTampering {
        get;
        set;
    }
        
    [JsonProperty("BvResultBiosNotSupported")]
    public bool BvResultBiosNotSupported {
        get;
        set;
    }
}
