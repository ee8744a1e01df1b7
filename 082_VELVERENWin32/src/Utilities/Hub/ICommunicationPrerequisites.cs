/*
 * Fetches the hub certificate for a given location string.
 */
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace VELVEREN.Win32.Utilities.Hub
{
    public interface ICommunicationPrerequisites
    {
        Task<HubCertificate> GetHubCertificateAsync(string location);
    }
}
