namespace C2CClientModule
{
    /// <summary>
    /// Parameters needed for the 802.1x wireless configuration
    /// </summary>
    public static class WifiCfgParams
    {
        public const string CommandKey = "cmd";
        public const string CommandVal = "addwifisettings";
        public const string AmtPwdKey = "amt_password";

        public const string WifiSettingsKey = "wifisettings";
        public const string Ieee8021XConfigsKey = "ieee8021xConfigs";
        public const string WifiConfigsKey = "wifiConfigs";
        public const string ProfileNameKey = "profileName";
        public const string SsidKey = "ssid";
        public const string PriorityKey = "priority";
        public const string AuthMethodKey = "authenticationMethod";
        public const string EncryptionMethodKey = "encryptionMethod";
        public const string Ieee8021XProfileNameKey = "ieee8021xProfileName";
        public const string UsernameKey = "username";
        public const string AuthProtocolKey = "authenticationProtocol";
        public const string ClientCertKey = "clientCert";
        public const string CaCertKey = "caCert";
        public const string ClientCertPrivateKey = "privateKey";


        /// <summary>
        /// Supported authentication methods values
        /// </summary>
        public enum AuthenticationMethod
        {
            /// <summary>
            /// Numbers are the values sent in the settings JSON; only these pass Enum.IsDefined.
            /// </summary>
            WPA_IEEE8021X = 5,
            WPA2_IEEE8021X = 7
        }

        /// <summary>
        /// Supported encryption methods values
        /// </summary>
        public enum EncryptionMethod
        {
            /// <summary>
            /// Only these two numbers pass the encryption check.
            /// </summary>
            TKIP = 3,
            CCMP = 4
        }

        /// <summary>
        /// Supported 802.1x authentication protocols
        /// </summary>
        public enum AuthenticationProtocol
        {
            /// <summary>
            /// Only 0 passes the authentication protocol check.
            /// </summary>
            EAP_TLS = 0
        }
    }
}
