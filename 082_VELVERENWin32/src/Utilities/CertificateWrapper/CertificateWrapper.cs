/*
 * Reads the signer's simple name from a file's embedded signature and decides whether that
 * signature is trusted. Verification first asks the X.509 checker; if that passes, WinTrust must
 * still report the embedded signature as Trusted without revocation checking. Otherwise a fallback
 * asks WinTrust again, first with full revocation checking, then with cached revocation data only,
 * then with none. Errors are logged as warnings and come back as null or false rather than being
 * thrown.
 */
namespace VELVEREN.Win32.Utilities.CertificateWrapper
{
    using System;
    using System.Security.Cryptography.X509Certificates;

    using VELVEREN.Win32.Utilities.FileSignatureValidator;

    using Microsoft.Extensions.Logging;

    public class CertificateWrapper : ICertificateWrapper
    {
        private readonly ILogger<CertificateWrapper> logger;
        private readonly IWinTrustVerifier winTrustVerifier;
        private readonly IX509CertificateChecker x509CertificateChecker;

        public CertificateWrapper(ILogger<CertificateWrapper> logger, IWinTrustVerifier winTrustVerifier, IX509CertificateChecker x509CertificateChecker)
        {
            this.logger = logger;
            this.winTrustVerifier = winTrustVerifier;
            this.x509CertificateChecker = x509CertificateChecker;
        }

        /// <summary>
        /// Any exception while reading the file's certificate is logged and yields null, so callers
        /// must handle a null name.
        /// </summary>
        public string GetSignerName(string filePath)
        {
            try
            {
                using var x509Cert = X509Certificate.CreateFromSignedFile(filePath);
                using var x509Cert2 = new X509Certificate2(x509Cert);
                // Passing false selects the subject's name rather than the issuer's.
                return x509Cert2.GetNameInfo(X509NameType.SimpleName, false);
            }
            catch (Exception ex)
            {
                this.logger.LogWarning(ex, "Unable to read signer name for {FilePath}.", filePath);
            }

            return null;
        }

        /// <summary>
        /// Returns true only when WinTrust answers Trusted, on either path. An exception from
        /// either checker is logged and gives false.
        /// </summary>
        public bool VerifySignedCertificate(string filePath)
        {
            try
            {
                // A passing X.509 check alone is not enough; WinTrust must also report Trusted,
                // though without revocation checking on this path.
                if (this.x509CertificateChecker.TryVerify(filePath))
                {
                    return this.winTrustVerifier.VerifyEmbeddedSignature(
                        filePath,
                        FileSignatureValidator.RevocationCheckMode.None) == FileSignatureValidator.SignatureTrustResult.Trusted;
                }

                return this.VerifySignedCertificateWithWinVerifyTrust(filePath);
            }
            catch (Exception ex)
            {
                this.logger.LogWarning(ex, "Unable to verify signed certificate for {FilePath}.", filePath);
            }

            return false;
        }

        /// <summary>
        /// Each step relaxes revocation checking: Full, then CacheOnly, then None. An Untrusted
        /// answer ends the method at once with false. Any other non-Trusted result moves on to the
        /// next step. For example, if Full is inconclusive and CacheOnly returns Trusted, the
        /// method returns true without trying None.
        /// </summary>
        private bool VerifySignedCertificateWithWinVerifyTrust(string filePath)
        {
            this.logger.LogWarning(
                "X.509 certificate chain verification failed for {FilePath}. Starting WinVerifyTrust Authenticode validation.",
                filePath);

            var result = this.winTrustVerifier.VerifyEmbeddedSignature(
                filePath,
                FileSignatureValidator.RevocationCheckMode.Full);

            if (result == FileSignatureValidator.SignatureTrustResult.Trusted)
            {
                return true;
            }

            if (result == FileSignatureValidator.SignatureTrustResult.Untrusted)
            {
                this.logger.LogWarning("WinVerifyTrust reported an untrusted signature for {FilePath}.", filePath);
                return false;
            }

            this.logger.LogWarning(
                "WinVerifyTrust could not determine revocation status for {FilePath} via a live check. Retrying against cached revocation data.",
                filePath);

            result = this.winTrustVerifier.VerifyEmbeddedSignature(
                filePath,
                FileSignatureValidator.RevocationCheckMode.CacheOnly);

            if (result == FileSignatureValidator.SignatureTrustResult.Trusted)
            {
                return true;
            }

            if (result == FileSignatureValidator.SignatureTrustResult.Untrusted)
            {
                this.logger.LogWarning("WinVerifyTrust reported an untrusted signature for {FilePath}.", filePath);
                return false;
            }

            this.logger.LogWarning(
                "WinVerifyTrust could not determine revocation status for {FilePath} via cached data either. Retrying without revocation check.",
                filePath);

            result = this.winTrustVerifier.VerifyEmbeddedSignature(
                filePath,
                FileSignatureValidator.RevocationCheckMode.None);

            // This is the last step, so every result other than Trusted returns false.
            if (result != FileSignatureValidator.SignatureTrustResult.Trusted)
            {
                this.logger.LogWarning("WinVerifyTrust reported an untrusted signature for {FilePath}.", filePath);
            }

            return result == FileSignatureValidator.SignatureTrustResult.Trusted;
        }
    }
}
