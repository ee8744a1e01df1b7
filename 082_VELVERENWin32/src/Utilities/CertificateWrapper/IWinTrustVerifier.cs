namespace VELVEREN.Win32.Utilities.CertificateWrapper
{
    using FileSignatureValidatorModule = VELVEREN.Win32.Utilities.FileSignatureValidator.FileSignatureValidator;

    /// <summary>
    /// Interface of wintrust verifiers
    /// </summary>
    public interface IWinTrustVerifier
    {
        /// <summary>
        /// Verifies the embedded signature.
        /// </summary>
        /// <param name="filePath">File name and path.</param>
        /// <param name="revocationCheckMode">Revocation check mode flag.</param>
        FileSignatureValidatorModule.SignatureTrustResult VerifyEmbeddedSignature(
            string filePath,
            FileSignatureValidatorModule.RevocationCheckMode revocationCheckMode);
    }
}
