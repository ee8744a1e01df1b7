/*
 * Contract for reading the certificates of one store, chosen by location and name and opened with
 * the given flags.
 */
using System.Security.Cryptography.X509Certificates;
namespace VELVEREN.Win32.AgentHandler.Interrogator
{
    public interface ICertificateListSampleX509Certificate2CollectionReader
    {
        X509Certificate2Collection ReadCertificates(StoreLocation storeLocation, StoreName storeName, OpenFlags openFlags);

    }
}
