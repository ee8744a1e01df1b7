/*
 * Exposes the static WinTrust embedded-signature check through the IWinTrustVerifier interface,
 * passing the path and revocation mode through unchanged and returning the trust result as is.
 */
namespace VELVEREN.Win32.Utilities.CertificateWrapper
{
    using System.Diagnostics.CodeAnalysis;

    using VELVEREN.Win32.Utilities.FileSignatureValidator;

    [ExcludeFromCodeCoverage] // WinVerifyTrust contacts certificate authorities.
    public sealed class WinTrustVerifier : IWinTrustVerifier
    {
        public FileSignatureValidator.SignatureTrustResult VerifyEmbeddedSignature(
            string filePath,
            FileSignatureValidator.RevocationCheckMode revocationCheckMode)
        {
            return FileSignatureValidator.WinTrust.VerifyEmbeddedSignature(filePath, revocationCheckMode);
        }
    }
}
