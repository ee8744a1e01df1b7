/*
 * Checks whether the certificate that signed a file validates, first with X509Certificate2.Verify
 * and then with explicit chain builds. When Verify fails, one X509Chain is built with offline
 * revocation checking and then with online checking, and the first success ends the search. Failed
 * builds log every chain element with its status entries. Exceptions inside a build are logged and
 * count as a failed attempt.
 */
namespace VELVEREN.Win32.Utilities.CertificateWrapper
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Security.Cryptography.X509Certificates;

    using Microsoft.Extensions.Logging;

    [ExcludeFromCodeCoverage] // Chain builds can perform blocking revocation I/O.
    public sealed class X509CertificateChecker : IX509CertificateChecker
    {
        private readonly ILogger<X509CertificateChecker> logger;

        public X509CertificateChecker(ILogger<X509CertificateChecker> logger)
        {
            this.logger = logger;
        }

        public bool TryVerify(string filePath)
        {
            // CreateFromSignedFile throws for a file without an embedded signature; TryVerify does
            // not catch that, so it reaches the caller.
            using var x509Cert = X509Certificate.CreateFromSignedFile(filePath);
            using var x509Cert2 = new X509Certificate2(x509Cert);

            // The chain builds run only when Verify returns false.
            return x509Cert2.Verify() || this.TryOfflineOrOnlineChainBuild(x509Cert2);
        }

        private bool TryOfflineOrOnlineChainBuild(X509Certificate2 x509Cert2)
        {
            // One chain serves both attempts; only its revocation mode changes between them, and
            // it is disposed when this method returns.
            using var chain = new X509Chain();
            // Online is tried only after the offline build returns false or throws.
            return this.TryChainBuild(chain, x509Cert2, X509RevocationMode.Offline)
                   || this.TryChainBuild(chain, x509Cert2, X509RevocationMode.Online);
        }

        private bool TryChainBuild(X509Chain chain, X509Certificate2 x509Cert2, X509RevocationMode mode)
        {
            try
            {
                // Each attempt overwrites the mode, so the offline setting does not carry into the
                // online build.
                chain.ChainPolicy.RevocationMode = mode;

                if (chain.Build(x509Cert2))
                {
                    return true;
                }

                this.LogChainBuildErrors(chain, mode.ToString());
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "{Mode} revocation check encountered an error.", mode.ToString());
            }

            return false;
        }

        /// <summary>
        /// Index 0 is the signing certificate itself, followed by its issuers toward the root.
        /// </summary>
        private void LogChainBuildErrors(X509Chain chain, string mode)
        {
            // Log all status errors before returning to help diagnose failures
            for (int i = 0; i < chain.ChainElements.Count; i++)
            {
                X509ChainElement element = chain.ChainElements[i];
                this.logger.LogWarning("{Mode} chain element {Index}: Subject={Subject}, Issuer={Issuer}", mode, i, element.Certificate.Subject, element.Certificate.Issuer);
                foreach (X509ChainStatus status in element.ChainElementStatus)
                {
                    this.logger.LogWarning("{Mode} Status: {Status} - {StatusInformation}", mode, status.Status, status.StatusInformation);
                }
            }

            this.logger.LogWarning("{Mode} revocation check failed.", mode);
        }
    }
}
