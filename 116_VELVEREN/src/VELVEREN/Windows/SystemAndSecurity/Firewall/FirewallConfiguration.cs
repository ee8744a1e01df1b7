/*
 * Declares the enums and late-bound COM interfaces used to drive the Windows Firewall manager
 * object model; it creates no objects itself. A caller starts at INetFwMgr, goes through
 * LocalPolicy to an INetFwPolicy, and picks a profile by type. From the INetFwProfile it reaches
 * the ICMP settings, the remote-admin settings, and the open-port, service and
 * authorized-application collections. The enum values defined here are passed through unchanged as
 * the integers those objects expect.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace VELVEREN.Windows.SystemAndSecurity.Firewall
{
    public class FirewallConfiguration
    {
        /// <summary>
        /// Values 0 to 3 are passed as-is to every IpVersion property and argument below; IPAny (2)
        /// is a distinct value, not a combination of IPv4 and IPv6.
        /// </summary>
        public enum IpVersion
        {
            IPv4 = 0,
            IPv6 = 1,
            IPAny = 2,
            IPMax = 3
        }
        public enum FirewallProfileType
        {
            /// <summary>
            /// The implicit numbering gives Domain 0, Standard 1, Current 2 and Max 3.
            /// </summary>
            Domain = 0, Standard, Current, Max,

            // The callers' names for the non-domain networks: this firewall API has one profile (Standard) for both.
            Private = Standard,
            /// <summary>
            /// Both aliases equal Standard (1), so a comparison or switch on Private and Public
            /// cannot tell them apart once they are values of this enum.
            /// </summary>
            Public = Standard,
        }
        /// <summary>
        /// The implicit numbering gives FileAndPrint 0, UPnP 1, RemoteDesktop 2, None 3 and Max 4;
        /// INetFwServices.Item takes one of these values.
        /// </summary>
        public enum ServiceType
        {
            FileAndPrint,
            UPnP,
            RemoteDesktop,
            None,
            Max
        }
        /// <summary>
        /// These are the IP protocol numbers for TCP (6) and UDP (17), so they can be sent to the
        /// COM objects without mapping.
        /// </summary>
        public enum IpProtocol
        {
            Tcp = 6,
            Udp = 17
        }
        /// <summary>
        /// Every interface below that has a Scope property also has a RemoteAddresses string, which
        /// holds the address list for that entry.
        /// </summary>
        public enum Scope
        {
            All = 0,
            Subnet = 1,
            Custom = 2,
            Max = 3
        }

        /// <summary>
        /// Because of InterfaceIsIDispatch, calls are late-bound through IDispatch and resolved by
        /// member name. A renamed member no longer reaches the COM object, even though it still
        /// compiles.
        /// </summary>
        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        [ComVisible(false)]
        [Guid("B5E64FFA-C2C5-444E-A301-FB5E00018050")]
        public interface INetFwAuthorizedApplication
        {
            string Name { get; set; }

            string ProcessImageFileName { get; set; }

            IpVersion IpVersion { get; set; }

            Scope Scope { get; set; }

            string RemoteAddresses { get; set; }

            bool Enabled { get; set; }
        }

        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        [ComVisible(false)]
        [Guid("644EFD52-CCF9-486C-97A2-39F352570B30")]
        public interface INetFwAuthorizedApplications
        {
            long Count { get; }

            void Add(INetFwAuthorizedApplication port);

            void Remove(string imageFileName);

            /// <summary>
            /// Item looks an entry up by the same image file name that Remove takes, so the file
            /// path serves as the collection key.
            /// </summary>
            INetFwAuthorizedApplication Item(string imageFileName);

            /// <summary>
            /// _NewEnum is the standard COM enumeration member; it returns the IEnumerator that
            /// lets callers walk the collection.
            /// </summary>
            IEnumerator _NewEnum { get; }
        }

        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        [ComVisible(false)]
        [Guid("A6207B2E-7CDD-426A-951E-5E1CBC5AFEAD")]
        public interface INetFwIcmpSettings
        {
            bool AllowOutboundDestinationUnreachable { get; set; }

            bool AllowRedirect { get; set; }

            bool AllowInboundEchoRequest { get; set; }

            bool AllowOutboundTimeExceeded { get; set; }

            bool AllowOutboundParameterProblem { get; set; }

            bool AllowOutboundSourceQuench { get; set; }

            bool AllowInboundRouterRequest { get; set; }

            bool AllowInboundTimestampRequest { get; set; }

            bool AllowInboundMaskRequest { get; set; }

            bool AllowOutboundPacketTooBig { get; set; }
        }


        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        [ComVisible(false)]
        [Guid("F7898AF5-CAC4-4632-A2EC-DA06E5111AF2")]
        public interface INetFwMgr
        {
            /// <summary>
            /// LocalPolicy is the way into the object model; profiles, and everything attached to
            /// them, are reached from the INetFwPolicy it returns.
            /// </summary>
            INetFwPolicy LocalPolicy { get; }

            FirewallProfileType CurrentProfileType { get; }

            void RestoreDefaults();

            /// <summary>
            /// Both results come back through out parameters: allowed, and whether the allowance is
            /// restricted.
            /// </summary>
            void IsPortAllowed(string imageFileName, IpVersion ipVersion, long portNumber, string localAddress, IpProtocol ipProtocol, out bool allowed, out bool restricted);

            void IsIcmpTypeAllowed(IpVersion ipVersion, string localAddress, byte type, out bool allowed, out bool restricted);
        }

        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        [ComVisible(false)]
        [Guid("E0483BA0-47FF-4D9C-A6D6-7741D0B195F7")]
        public interface INetFwOpenPort
        {
            string Name { get; set; }

            IpVersion IpVersion { get; set; }

            IpProtocol Protocol { get; set; }

            long Port { get; set; }

            Scope Scope { get; set; }

            string RemoteAddresses { get; set; }

            bool Enabled { get; set; }

            bool BuiltIn { get; }
        }

        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        [ComVisible(false)]
        [Guid("C0E9D7FA-E07E-430A-B19A-090CE82D92E2")]
        public interface INetFwOpenPorts
        {
            long Count { get; }

            void Add(INetFwOpenPort port);

            /// <summary>
            /// Ports are keyed by the pair of number and protocol, so Remove and Item need both,
            /// and one port number can have a separate Tcp entry and Udp entry.
            /// </summary>
            void Remove(long portNumber, IpProtocol ipProtocol);

            INetFwOpenPort Item(long portNumber, IpProtocol ipProtocol);

            IEnumerator _NewEnum { get; }
        }

        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        [ComVisible(false)]
        [Guid("D46D2478-9AC9-4008-9DC7-5563CE5536CC")]
        public interface INetFwPolicy
        {
            INetFwProfile CurrentProfile { get; }

            /// <summary>
            /// Passing Private or Public here sends 1, the same value as Standard.
            /// </summary>
            INetFwProfile GetProfileByType(FirewallProfileType profileType);
        }

        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        [ComVisible(false)]
        [Guid("174A0DDA-E9F9-449D-993B-21AB667CA456")]
        public interface INetFwProfile
        {
            FirewallProfileType Type { get; }

            bool FirewallEnabled { get; set; }

            bool ExceptionsNotAllowed { get; set; }

            bool NotificationsDisabled { get; set; }

            bool UnicastResponsesToMulticastBroadcastDisabled { get; set; }

            INetFwRemoteAdminSettings RemoteAdminSettings { get; }

            INetFwIcmpSettings IcmpSettings { get; }

            /// <summary>
            /// GloballyOpenPorts, Services and AuthorizedApplications are live collections owned by
            /// this profile; changes made through them apply to this profile only.
            /// </summary>
            INetFwOpenPorts GloballyOpenPorts { get; }

            INetFwServices Services { get; }

            INetFwAuthorizedApplications AuthorizedApplications { get; }
        }

        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        [ComVisible(false)]
        [Guid("D4BECDDF-6F73-4A83-B832-9C66874CD20E")]
        public interface INetFwRemoteAdminSettings
        {
            IpVersion IpVersion { get; set; }

            Scope Scope { get; set; }

            string RemoteAddresses { get; set; }

            bool Enabled { get; set; }
        }

        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        [ComVisible(false)]
        [Guid("79FD57C8-908E-4A36-9888-D5B3F0A444CF")]
        public interface INetFwService
        {
            string Name { get; }

            ServiceType Type { get; }

            bool Customized { get; }

            IpVersion IpVersion { get; set; }

            Scope Scope { get; set; }

            string RemoteAddresses { get; set; }

            bool Enabled { get; set; }

            /// <summary>
            /// This is the service's own port collection, separate from the profile's
            /// GloballyOpenPorts.
            /// </summary>
            INetFwOpenPorts GloballyOpenPorts { get; }
        }

        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        [ComVisible(false)]
        [Guid("79649BB4-903E-421B-94C9-79848E79F6EE")]
        public interface INetFwServices
        {
            long Count { get; }

            /// <summary>
            /// Services are looked up by ServiceType value, not by name.
            /// </summary>
            INetFwService Item(ServiceType svcType);

            IEnumerator _NewEnum { get; }
        }

    }
}
