/*
 * Adds to the certificate lookup by storing an updated certificate for a location and by building
 * ClientSecurity for a named executing process.
 */
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace VELVEREN.Win32.Utilities.Hub
{
    public interface IHostCommunicationPrerequisites : ICommunicationPrerequisites
    {
        Task UpdatStoredHubCertificateAsync(string location ,HubCertificate hubCert);

        ClientSecurity GetClientSecurity(string executingProcessName);
    }
}
