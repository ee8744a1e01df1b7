namespace VELVEREN.Win32.Utilities.CertificateWrapper
{
    /// <summary>
    /// The interface for managing certificates
    /// </summary>
    public interface ICertificateWrapper
    {
        /// <summary>
        /// Gets the Authenticode signature and returns the subject of the certificate.
        /// </summary>
        /// <param name="filePath">Full filePath.</param>
        string GetSignerName(string filePath);

        /// <summary>
        /// Verifies the Authenticode signature is valid but does not throw if signer untrusted.
        /// </summary>
        /// <param name="filePath">Full filePath.</param>
        bool VerifySignedCertificate(string filePath);
    }
}
