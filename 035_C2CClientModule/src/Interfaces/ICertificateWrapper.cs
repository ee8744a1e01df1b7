using System;

namespace C2CClientModule.Interfaces
{
    /// <summary>
    /// Dispose of this after reading the public key.
    /// </summary>
    internal interface ICertificateWrapper : IDisposable
    {
        byte[] GetPublicKeyBytes();
    }
}
