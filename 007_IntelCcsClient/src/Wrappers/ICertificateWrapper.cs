using System;

namespace Intel.Ccs.Client.Wrappers
{
    /// <summary>
    /// Provides interface for an X509 certificate.
    /// </summary>
    internal interface ICertificateWrapper : IDisposable
    {
        byte[] GetPublicKeyBytes();
    }
}
