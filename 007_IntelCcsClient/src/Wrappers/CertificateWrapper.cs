/*
 * Holds an X509 certificate behind ICertificateWrapper and takes ownership of it, so disposing the
 * wrapper disposes the certificate.
 */
namespace Intel.Ccs.Client.Wrappers
{
    using System;
    using System.Security.Cryptography.X509Certificates;

    internal sealed class CertificateWrapper : ICertificateWrapper
    {
        private readonly X509Certificate2 _signedFile;

        public CertificateWrapper(X509Certificate2 certificate)
        {
            _signedFile = certificate ?? throw new ArgumentNullException(nameof(certificate));
        }

        /// <summary>
        /// Returns the certificate's public key bytes as given by GetPublicKey.
        /// </summary>
        public byte[] GetPublicKeyBytes()
        {
            return _signedFile.GetPublicKey();
        }

        public void Dispose()
        {
            _signedFile.Dispose();
        }
    }
}
