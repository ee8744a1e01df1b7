using System.ComponentModel;

namespace C2CClientModule.Enums
{
    /// <summary>
    /// All possible errors logs with respective description
    /// </summary>
    internal enum ErrorLogs
    {
        /// <summary>
        /// Codes returned by the rpc call; the Description text is used in log messages. Numbers
        /// have to match what rpc returns.
        /// </summary>
        [Description("Incorrect permissions (not admin or sudo)")]
        IncorrectPermissions = 1,
        [Description("HECI driver not detected")]
        HECIDriverNotDetected = 2,
        [Description("AMT not detected")]
        AmtNotDetected = 3,
        [Description("AMT not ready")]
        AmtNotReady = 4,

        /// <summary>
        /// The numbers have gaps between groups, so not every value in the range is a member.
        /// </summary>
        [Description("Generic Failure")]
        GenericFailure = 10,
        [Description("Missing or incorrect URL")]
        MissingOrIncorrectURL = 20,
        [Description("Missing or incorrect profile")]
        MissingOrIncorrectProfile = 21,
        [Description("Server certificate verification failed")]
        ServerCertificateVerificationFailed = 22,
        [Description("Missing or incorrect password")]
        MissingOrIncorrectPassword = 23,
        [Description("Missing DNS Suffix")]
        MissingDNSSuffix = 24,
        [Description("Missing hostname")]
        MissingHostname = 25,
        [Description("Missing proxy address and port")]
        MissingProxyAddressAndPort = 26,
        [Description("Missing static IP information")]
        MissingOrIncorrectStaticIP = 27,
        [Description("Incorrect number of command line parameters")]
        IncorrectCommandLineParameters = 28,
        [Description("Missing or incorrect network mask")]
        MissingOrIncorrectNetworkMask = 29,
        [Description("Missing or incorrect gateway")]
        MissingOrIncorrectGateway = 30,
        [Description("Missing primary DNS Suffix")]
        MissingOrIncorrectPrimaryDNS = 31,
        [Description("Missing secondary DNS Suffix")]
        MissingOrIncorrectSecondaryDNS = 32,
        [Description("Invalid parameter combination")]
        InvalidParameters = 33,
        [Description("RPS authentication failed")]
        RPSAuthenticationFailed = 70,
        [Description("AMT connection failed")]
        AMTConnectionFailed = 71,
        [Description("OS network interfaces lookup failed")]
        OSNetworkInterfacesLookupFailed = 72,
        [Description("AMT authentication failed")]
        AMTAuthenticationFailed = 100,
        [Description("WSMAN message error")]
        WSMANMessageError = 101,
        [Description("Activation failed")]
        ActivationFailed = 102,
        [Description("Network configuration failed")]
        NetworkConfigurationFailed = 103,
        [Description("CIRA configuration failed")]
        CIRAConfigurationFailed = 104,
        [Description("TLS configuration failed")]
        TLSConfigurationFailed = 105,
        [Description("WiFi configuration failed")]
        WiFiConfigurationFailed = 106,
        [Description("AMT features configuration failed")]
        AMTConfigurationFailed = 107,
        [Description("802.1x configuration failed")]
        EightZeroTwoConfigurationFailed = 108,
        /// <summary>
        /// This Description is about bad credentials or a locked account, not about the member
        /// name.
        /// </summary>
        [Description("Incorrect AMT user name or password, or user account temporarily locked")]
        UnableToDeactivate = 109,
        [Description("Deactivation Failed")]
        DeactivationFailed = 110,
        [Description("Clock sync failed")]
        ClockSyncFailed = 150,
        [Description("Hostname sync failed")]
        HostnameSyncFailed = 151,
        [Description("Network sync failed")]
        NetworkSyncFailed = 152
    }
}
