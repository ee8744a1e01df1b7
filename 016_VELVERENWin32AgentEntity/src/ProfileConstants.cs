/*
 * Lists profile identifiers as reverse-domain strings and sorts some of them into two static
 * lists, one for user profiles and one for device profiles. A profile is matched by its exact
 * identifier text, so these strings must keep their casing. Both lists are built once per
 * AppDomain and have public setters, so any caller can replace or change them for every other
 * caller.
 */
using System.Collections.Generic;

namespace VELVEREN.Win32.Agent.Entity
{
    /// <summary>
    /// List of supported profiles
    /// </summary>
    public class ProfileConstants
    {
        #region enum

        /// <summary>
        /// Most identifiers share the winrt segment, but several use windowsdesktop, windows or
        /// agent, or have no platform segment, so no single prefix test matches all of them.
        /// </summary>
        public const string WebClipsProfile = "com.lanvaren.winrt.webClip.managed";
        public const string FirewallProfile = "com.lanvaren.winrt.firewall";
        public const string WindowsUpdatesProfile = "com.lanvaren.winrt.automaticupdates";
        public const string WinRTBitLockerEncryptionProfile = "com.lanvaren.winrt.encryption";
        public const string WinRTAgentSettingProfile = "com.lanvaren.winrt.agent.settings";
        public const string PowerShellCommandProfile = "com.lanvaren.winrt.powershellcommand";
        public const string CustomSettingsProfile = "com.lanvaren.winrt.customsettings";
        public const string DefenderProfile = "com.lanvaren.winrt.antivirus";
        public const string WinRTCredentialsProfile = "com.lanvaren.winrt.certificate";
        public const string WinRTPasscodeProfile = "com.lanvaren.winrt.passcode";
        public const string SingleAppModeProfile = "com.lanvaren.winrt.singleappmode";
        public const string ExchangeWebServicesWindowsDesktopProfile = "com.lanvaren.windows.exchangewebservices";
        public const string WinRtSharedDeviceProfile = "com.lanvaren.shareddevice";
        public const string BiosProfile = "com.lanvaren.winrt.bios";
        public const string AwservicelockdownProfile = "com.lanvaren.winrt.awservicelockdown";
		public const string OemUpdateProfile = "com.lanvaren.winrt.oem";
		public const string DemProfile = "com.lanvaren.windowsdesktop.dem";
        public const string CustomQueryProfile = "com.lanvaren.windowsdesktop.customquery";
        public const string RegistryOperationProfile = "com.lanvaren.winrt.registryoperation";
        public const string AgentCommandRegistryOperationProfile = "com.lanvaren.agent.registryoperation";
        public const string P2PBranchCacheProfile = "com.lanvaren.windowsdesktop.p2p.branchcache";
        public const string IntelChipToCloudProfile = "com.lanvaren.winrt.intelcloud";
        public const string AdmxProfile = "com.lanvaren.winrt.admx";
        public const string DemPrivilegeElevationProfile = "com.lanvaren.winrt.dem.privilegeelevation";
        #endregion

        public const string RegistryOperation = "RegistryOperation";

        public const string Characteristic = "characteristic";
        public static List<string> UserProfiles { get; set; } = new List<string>() { 
            ExchangeWebServicesWindowsDesktopProfile,
            SingleAppModeProfile,
            WinRTCredentialsProfile
        };
        /// <summary>
        /// The credentials profile is in both lists, so a profile can count as both user and
        /// device; others, such as web clips, BIOS or the registry operation profiles, are in
        /// neither.
        /// </summary>
        public static List<string> DeviceProfiles { get; set; } = new List<string>() {
            FirewallProfile,
            WindowsUpdatesProfile,
            WinRTBitLockerEncryptionProfile,
            PowerShellCommandProfile,
            CustomSettingsProfile,
            DefenderProfile,
            WinRTPasscodeProfile,
            WinRTCredentialsProfile
        };
        public const string WinRtAppCatalogSettings = "WinRT App Catalog Settings";
        /// <summary>
        /// The text SystemEncryptionOnUnenrollment is the same as the EncryptionDetails property
        /// name.
        /// </summary>
        public const string RetainEncryption = "SystemEncryptionOnUnenrollment";
    }
}
