namespace VELVEREN.Win32.AgentHandler.Interrogator.WindowsSecurityInformation
{
    /// <summary>
    /// The Bios Attestation Response Helper interface
    /// </summary>
    public interface IBiosAttestationResponseHelper
    {
        /// <summary>
        /// Check that the file exists before reading it.
        /// </summary>
        bool SignedResponseExists(string path);

        string ReadSignedResponse(string path);
    }
}
