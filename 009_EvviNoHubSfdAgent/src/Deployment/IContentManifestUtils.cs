namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Provides encryption / decryption functions used by the Agent to process Content Manifests.
    /// </summary>
    public interface IContentManifestUtils
    {
        // -------------------------------------------
        // Functions related to Encryption of content
        // -------------------------------------------

        /// <summary>
        /// Encrypt the given manifest into a CM file
        /// </summary>
        /// <param name="xml">The manifest to encrypt</param>
        /// <param name="cmFile">The location of the encrypted CM file to be created</param>
        bool EncryptCMData(string xml, string cmFile);

        /// <summary>
        /// Decrypts the content of a CM file
        /// </summary>
        /// <param name="cmFile">CM file name</param>
        /// <param name="xml">the decrypted content of the file</param>
        bool DecryptCMFile(string cmFile, out string xml);
    }
}
