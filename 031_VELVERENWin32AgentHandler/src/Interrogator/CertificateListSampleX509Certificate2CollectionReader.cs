using System.Security.Cryptography.X509Certificates;

namespace VELVEREN.Win32.AgentHandler.Interrogator;

internal class CertificateListSampleX509Certificate2CollectionReader : ICertificateListSampleX509Certificate2CollectionReader
{
    /// <summary>
    /// The certificates are copied before the store is disposed: Mono empties the store's own
    /// collection when it closes.
    /// </summary>
    public X509Certificate2Collection ReadCertificates(StoreLocation storeLocation, StoreName storeName, OpenFlags openFlags)
    {
        using X509Store store = new X509Store(storeName, storeLocation);
        store.Open(openFlags);
        return new X509Certificate2Collection(store.Certificates);
    }
}
