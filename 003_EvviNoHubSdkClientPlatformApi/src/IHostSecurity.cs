using System.Threading.Tasks;

namespace EvviNo.Hub.Sdk.ClientPlatform.Api
{
    /// <summary>
    /// Provides host security functions.
    /// </summary>
    public interface IHostSecurity
    {
        /// <summary>
        /// Get the client certificate from the host.
        /// Specify the location to save the certificate to.
        /// If the location is not specified then the user is prompted to save it.
        /// </summary>
        HubCertificate GetClientCert(string location);

        /// <summary>
        /// Get the client certificate from the host.
        /// Specify the location to save the certificate to.
        /// If the location is not specified then the user is prompted to save it.
        /// </summary>
        Task<HubCertificate> GetClientCertAsync(string location);

        /// <summary>
        /// Revoke the current client certificate.
        /// </summary>
        /// <param name="location">Where to save or remove the PFX file.
        /// If null certificate is removed from the store.</param>
        /// <param name="immediate">Host should automatically remove this from it's connection list immediately.
        /// If false the host may log a warning about a permission violation.</param>
        Task RevokeCertificateAsync(string location, bool immediate);
    }
}
