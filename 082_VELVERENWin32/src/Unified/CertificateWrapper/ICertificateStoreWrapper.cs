using System.Security.Cryptography.X509Certificates;

namespace VELVEREN.Win32.Unified.CertificateWrapper
{
    public interface ICertificateStoreWrapper
    {
        X509Certificate2 FindBy(StoreName storeName, StoreLocation storeLocation, string value, string udid);

        X509Certificate2Collection GetAll();

        void Close();
    }
}
