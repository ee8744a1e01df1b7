using System.IO;

namespace VELVEREN.Win32.AgentHandler.Interrogator.WindowsSecurityInformation;

/// <summary>
/// Helper class to handle file paths and response data for BIOS attestation
/// </summary>
public class BiosAttestationResponseHelper : IBiosAttestationResponseHelper {

    /// <summary>
    /// One hour, in milliseconds, for the utility's run; the utility itself signals a longer wait
    /// with exit code 25.
    /// </summary>
    public const int ExtendedTimeout = 3600000; // one hour
        
    /// <summary>
    /// This checks if the server response file exists in the system or not
    /// </summary>
    /// <returns></returns>
    public bool SignedResponseExists(string path) {
        return File.Exists(path);
    }
        
    /// <summary>
    /// This api reads the server response file to get the safe result
    /// </summary>
    /// <returns></returns>
    public string ReadSignedResponse(string path) {
        return System.IO.File.ReadAllText(path);
    }
}
