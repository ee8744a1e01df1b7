/*
 * Attempts to parse raw bytes as an X.509 certificate and wrap it. TryCreate throws only for null
 * input; a CryptographicException from parsing becomes a false return with a null wrapper.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Intel.Ccs.Client.Wrappers;

namespace Intel.Ccs.Client.Core
{
    internal class CertificateWrapperProvider : ICertificateWrapperProvider
    {
        /// <inheritdoc cref="ICertificateWrapperProvider" />
        public bool TryCreate(byte[] bytes, out ICertificateWrapper certificate)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException(nameof(bytes));
            }

            try
            {
                var x509Certificate2 = new X509Certificate2(bytes);
                certificate = new CertificateWrapper(x509Certificate2);
                return true;
            }
            catch (CryptographicException)
            {
                // The out parameter must be assigned on every path, so a failure reports null
                // together with false.
                certificate = null;
                return false;
            }
        }
    }
}
