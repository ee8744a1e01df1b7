/*
 * A disposable certificate that exposes only its public key bytes.
 */
using System;

namespace Intel.Ccs.ClientCollector.Interfaces
{
    internal interface ICertificateWrapper : IDisposable
    {
        byte[] GetPublicKeyBytes();
    }
}
