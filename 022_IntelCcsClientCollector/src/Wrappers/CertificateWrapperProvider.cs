/*
 * Tries to build a certificate wrapper from raw bytes for SignatureValidator and reports a parse
 * failure through its return value.
 */
using Intel.Ccs.ClientCollector.Interfaces;
using System.Security.Cryptography.X509Certificates;
using System;
using System.Security.Cryptography;

namespace Intel.Ccs.ClientCollector.Wrappers
{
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
                // A CryptographicException from parsing returns false with a null certificate,
                // while a null array throws instead, which SignatureValidator's catch absorbs.
                var x509Certificate = new X509Certificate2(bytes);
                certificate = new CertificateWrapper(x509Certificate);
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
