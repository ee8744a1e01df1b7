/*
 * Wraps an X509Certificate2 to expose its public key bytes and disposes the certificate when the
 * wrapper is disposed. CertificateWrapperProvider builds a wrapper from raw bytes. A
 * CryptographicException during parsing becomes a false return with a null out value. Null input
 * still throws ArgumentNullException instead of returning false.
 */
using C2CClientModule.Interfaces;
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;


namespace C2CClientModule.wrappers
{
    internal sealed class CertificateWrapper : ICertificateWrapper
    {
        private readonly X509Certificate2 _signedFile;

        public CertificateWrapper(X509Certificate2 certificate)
        {
            _signedFile = certificate ?? throw new ArgumentNullException(nameof(certificate));
        }

        public byte[] GetPublicKeyBytes()
        {
            // Returns only the public key bytes, not the whole encoded certificate.
            return _signedFile.GetPublicKey();
        }

        public void Dispose()
        {
            _signedFile.Dispose();
        }
    }

    internal class CertificateWrapperProvider : ICertificateWrapperProvider
    {
        public bool TryCreate(byte[] bytes, out ICertificateWrapper certificate)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException(nameof(bytes));
            }

            try
            {
                var cert = new X509Certificate2(bytes);
                certificate = new CertificateWrapper(cert);
                return true;
            }
            catch (CryptographicException)
            {
                certificate = null;
                return false;
            }
        }
    }
}
