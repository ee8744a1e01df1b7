/*
 * Exposes the Windows MDM registration API in mdmregistration.dll through P/Invoke declarations.
 * IRegistrationWrapper is implemented by forwarding each interface member to the matching static
 * method, so callers can depend on the interface instead of the native calls. Each function
 * returns a uint status code, and GetManagementAppHyperlink treats 0 as success. CharSet.Unicode
 * marshals strings as UTF-16.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace VELVEREN.Win32.Utilities.MDMRegistration
{
    public class RegistrationWrapper : IRegistrationWrapper
    {
        /// <summary>
        /// upnLength gives the native side the size of the caller's upn buffer, so the
        /// StringBuilder's capacity has to match it. The out bool is marshalled as a 4-byte Win32
        /// BOOL by default.
        /// </summary>
        [DllImport("mdmregistration.dll", CharSet = CharSet.Unicode)]
        public static extern uint IsDeviceRegisteredWithManagement(out bool isDeviceRegisteredWithManagement,
                                                                   int upnLength,
                                                                   StringBuilder upn);

        [DllImport("mdmregistration.dll", CharSet = CharSet.Unicode)]
        public static extern uint IsManagementRegistrationAllowed(out bool isRegistrationAllowed);

        [DllImport("mdmregistration.dll", CharSet = CharSet.Unicode)]
        public static extern uint SetManagedExternally(bool isManagedExternally);

        /// <summary>
        /// ManagementServiceInformation is passed by reference as a struct, so the native call can
        /// fill it in.
        /// </summary>
        [DllImport("mdmregistration.dll", CharSet = CharSet.Unicode)]
        public static extern uint DiscoverManagementService(string upn,
                                                            [MarshalAs(UnmanagedType.Struct)] ref ManagementServiceInformation managementServiceInformation);

        [DllImport("mdmregistration.dll", CharSet = CharSet.Unicode)]
        public static extern uint RegisterDeviceWithManagement(string upn,
                                                               string mdmServiceUri,
                                                               string accessToken);

        [DllImport("mdmregistration.dll", CharSet = CharSet.Unicode)]
        public static extern uint UnregisterDeviceWithManagement(bool removeEnterpriseData);
        /// <summary>
        /// This is the raw private import, and callers go through the wrapper below, which creates
        /// the buffer.
        /// </summary>
        [DllImport("mdmregistration.dll", CharSet = CharSet.Unicode, EntryPoint = "GetManagementAppHyperlink")]
        private static extern uint GetManagementAppHyperlinkNative(int hyperlinkLength,
                                                                   StringBuilder hyperlink);

        public static uint GetManagementAppHyperlink(int hyperlinkLength,
                                                     ref string hyperlink)
        {
            // The buffer capacity equals hyperlinkLength, the size reported to the native side.
            var buffer = new StringBuilder(hyperlinkLength);
            uint result = GetManagementAppHyperlinkNative(hyperlinkLength, buffer);
            // On a non-zero status, hyperlink keeps whatever value the caller passed in.
            if (result == 0)
            {
                hyperlink = buffer.ToString();
            }
            return result;
        }

        /// <summary>
        /// Explicit implementations keep the interface members apart from the public statics of the
        /// same names, and each one just forwards the call.
        /// </summary>
        uint IRegistrationWrapper.IsManagementRegistrationAllowed(out bool isRegistrationAllowed)
        {
            return IsManagementRegistrationAllowed(out isRegistrationAllowed);
        }

        uint IRegistrationWrapper.SetManagedExternally(bool isManagedExternally)
        {
            return SetManagedExternally(isManagedExternally);
        }

        uint IRegistrationWrapper.DiscoverManagementService(string upn, ref ManagementServiceInformation managementServiceInformation)
        {
            return DiscoverManagementService(upn, ref managementServiceInformation);
        }

        uint IRegistrationWrapper.RegisterDeviceWithManagement(string upn, string mdmServiceUri, string accessToken)
        {
            return RegisterDeviceWithManagement(upn, mdmServiceUri, accessToken);
        }

        uint IRegistrationWrapper.UnregisterDeviceWithManagement(bool removeEnterpriseData)
        {
            return UnregisterDeviceWithManagement(removeEnterpriseData);
        }

        uint IRegistrationWrapper.GetManagementAppHyperlink(int hyperlinkLength, ref string hyperlink)
        {
            return GetManagementAppHyperlink(hyperlinkLength, ref hyperlink);
        }

        uint IRegistrationWrapper.IsDeviceRegisteredWithManagement(out bool isDeviceRegisteredWithManagement, int upnLength, StringBuilder upn)
        {
            return IsDeviceRegisteredWithManagement(out isDeviceRegisteredWithManagement, upnLength, upn);
        }
    }
}
