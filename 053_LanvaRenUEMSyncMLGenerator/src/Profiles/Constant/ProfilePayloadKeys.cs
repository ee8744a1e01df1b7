namespace LanvaRen.UEM.SyncML.Generator.Profiles.Constant
{
    /// <summary>
    /// Class that contains all Profile Keys.
    /// </summary>
    public static class ProfilePayloadKeys
    {
        /// <summary>
        /// Key to identify whether the payload is for Lanvaren Mail credential.
        /// </summary>
        public const string LanvarenMailCertificateProfilePayloadKey = "com.lanvaren.winrt.awmailcredential";

        /// <summary>
        /// Key to identify whether the payload is for AutomaticUpdates.
        /// </summary>
        public const string AutomaticUpdatesProfilePayloadKey = "com.lanvaren.winrt.automaticupdates";

        /// <summary>
        /// Key to identify whether the payload is for CustomSettings.
        /// </summary>
        public const string CustomSettingsProfilePayloadKey = "com.lanvaren.winrt.customsettings";

        /// <summary>
        /// Key to identify whether the payload is for Certificate.
        /// </summary>
        public const string CertificateProfilePayloadKey = "com.lanvaren.winrt.certificate";

        /// <summary>
        /// Key to identify whether the payload is for Passcode.
        /// </summary>
        public const string PasscodeProfilePayloadKey = "com.lanvaren.winrt.passcode";

        /// <summary>
        /// Key to identify whether the payload is for Bios.
        /// </summary>
        public const string BiosProfilePayloadKey = "com.lanvaren.winrt.bios";

        /// <summary>
        /// Key to identify whether the payload is for Restrictions.
        /// </summary>
        public const string RestrictionProfilePayloadKey = "com.lanvaren.winrt.restrictions";

        /// <summary>
        /// Key to identify whether the payload is for DefenderExploitGuard.
        /// </summary>
        public const string DefenderExploitGuardProfilePayloadKey = "com.lanvaren.winrt.defenderexploitguard";

        /// <summary>
        /// Key to identify whether the payload is for Scep.
        /// </summary>
        public const string ScepProfilePayloadKey = "com.lanvaren.winrt.scep";

        /// <summary>
        /// Key to identify whether the payload is for VPN payload.
        /// </summary>
        public const string VpnProfilePayloadKey = "com.lanvaren.winrt.vpn";

        /// <summary>
        /// Key to identify whether the payload is for Web Clip payload.
        /// </summary>
        public const string WebClipProfilePayloadKey = "com.lanvaren.winrt.webClip.managed";

        /// <summary>
        /// Key to identify whether the payload is for Wifi payload.
        /// </summary>
        public const string WiFiProfilePayloadKey = "com.lanvaren.winrt.wifi";

        /// <summary>
        /// Key to identify whether the payload is for SingleAppMode payload.
        /// </summary>
        public const string SingleAppModeProfilePayloadKey = "com.lanvaren.winrt.singleappmode";

        /// <summary>
        /// Key to identify whether the payload is for ActiveSync payload.
        /// </summary>
        public const string ActiveSyncPayloadKey = "com.lanvaren.winrt.eas";

        /// <summary>
        /// Key to identify whether the payload is for AwMail payload.
        /// </summary>
        public const string AWMailClientPayloadKey = "com.lanvaren.winrt.awmailclient";

        /// <summary>
        /// Key to identify the whether the payload is for Windows passport.
        /// </summary>
        public const string PassportPayloadKey = "com.lanvaren.winrt.passport";

        /// <summary>
        /// Key to identify whether the payload is for EDP.
        /// </summary>
        public const string EdpProfilePayloadKey = "com.lanvaren.windows.enterprisedataprotection";

        /// <summary>
        /// Key to identify whether the payload is for ApplicationControl.
        /// </summary>
        public const string ApplicationControlProfilePayloadKey = "com.lanvaren.windows.applicationcontrol";

        /// <summary>
        /// Key to identify whether the payload is for Licensing.
        /// </summary>
        public const string WindowsLicensingProfilePayloadKey = "com.lanvaren.windows.licensing";

        /// <summary>
        /// Key to identify whether the payload is for OEM Update.
        /// </summary>
        public const string OemUpdateProfilePayloadKey = "com.lanvaren.winrt.oem";

        /// <summary>
        /// Key to identify whether the payload is for User Data Profile.
        /// </summary>
        public const string UserDataProfilePayloadKey = "com.lanvaren.winrt.userdata";

        /// <summary>
        /// Key to identify whether the payload is for KioskProfilePayloadKey.
        /// </summary>
        public const string KioskProfilePayloadKey = "com.lanvaren.winrt.kiosk";        

        /// <summary>
        /// Key to identify whether the payload is for Proxy Profile.
        /// </summary>
        public const string ProxyProfilePayloadKey = "com.lanvaren.winrt.proxy";

        /// <summary>
        /// Key to identify whether the payload is for Firewall.
        /// </summary>
        public const string FirewallV2ProfilePayloadKey = "com.lanvaren.winrt.firewallv2";

        /// <summary>
        /// Key to identify whether the payload is for Personalization.
        /// </summary>
        public const string PersonalizationProfilePayloadKey = "com.lanvaren.winrt.personalization";

        /// <summary>
        /// Key to identify whether the payload is for Unified Write Filter.
        /// </summary>
        public const string UnifiedWriteFilterProfilePayloadKey = "com.lanvaren.winrt.unifiedwritefilter";

        /// <summary>
        /// Key to identify whether payload is Windows Antivirus.
        /// </summary>
        public const string AntivirusProfilePayloadKey = "com.lanvaren.winrt.antivirus";

        /// <summary>
        /// Key to identify whether the payload is P2PBranchCache Profile Payload.
        /// </summary>
        public const string P2PBranchCacheProfilePayloadKey = "com.lanvaren.windowsdesktop.p2p.branchcache";

        /// <summary>
        /// Key to identify whether the payload is for NodeCacheProvider.
        /// </summary>
        public const string NodeCacheProviderResourcePayloadKey = "com.lanvaren.windowsdesktop.nodecache";

        /// <summary>
        /// Key to identify whether the payload is for AutomaticUpdates V2.
        /// </summary>
        public const string AutomaticUpdatesV2ProfilePayloadKey = "com.lanvaren.winrt.automaticupdatesv2";
    }
}
