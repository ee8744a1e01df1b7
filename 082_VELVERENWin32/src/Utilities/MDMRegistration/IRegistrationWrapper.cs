/*
 * Thin wrapper over the platform's management-registration calls. Each method returns a
 * PlatformApiResult, the alias for UInt32, as its status, and any other output comes back through
 * out or ref parameters. The struct carries the two URIs that DiscoverManagementService fills.
 */
using Microsoft.Win32;
using System;
using System.Text;
using PlatformApiResult = System.UInt32;

namespace VELVEREN.Win32.Utilities.MDMRegistration
{
    public interface IRegistrationWrapper
    {
        /// <summary>
        /// The caller supplies the StringBuilder upn along with upnLength, and the bool comes back
        /// through out.
        /// </summary>
        PlatformApiResult IsDeviceRegisteredWithManagement(out bool isDeviceRegisteredWithManagement, int upnLength, StringBuilder upn);

        PlatformApiResult IsManagementRegistrationAllowed(out bool isRegistrationAllowed);

        PlatformApiResult SetManagedExternally(bool isManagedExternally);

        PlatformApiResult DiscoverManagementService(string upn, ref ManagementServiceInformation managementServiceInformation);

        PlatformApiResult RegisterDeviceWithManagement(string upn, string mdmServiceUri, string accessToken);

        PlatformApiResult UnregisterDeviceWithManagement(bool removeEnterpriseData);

        PlatformApiResult GetManagementAppHyperlink(int hyperlinkLength, ref string hyperlink);
    }

    /// <summary>
    /// Public fields named in native style, passed by ref to DiscoverManagementService.
    /// </summary>
    public struct ManagementServiceInformation
    {
        public string mdmServiceUri;
        public string authenticationUri;
    }
}
