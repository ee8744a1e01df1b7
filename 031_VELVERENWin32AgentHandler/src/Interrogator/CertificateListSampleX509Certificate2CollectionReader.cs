using System.Security.Cryptography.X509Certificates;

namespace VELVEREN.Win32.AgentHandler.Interrogator;

internal class CertificateListSampleX509Certificate2CollectionReader : ICertificateListSampleX509Certificate2CollectionReader
{
    /// <summary>
    /// Disposing the store after returning its Certificates still leaves the returned collection
    /// readable by the caller.
    /// </summary>
    public X509Certificate2Collection ReadCertificates(StoreLocation storeLocation, StoreName storeName, OpenFlags openFlags)
    {
        using X509Store store = new X509Store(storeName, storeLocation);
        store.Open(openFlags);
        return store.Certificates;
    }
}
