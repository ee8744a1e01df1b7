/*
 * Gathers string constants shared by several Windows profiles, grouped by region: device lock
 * restriction keys, network proxy, firewall, personalization and Start policy, Unified Write
 * Filter, Windows Defender, and node cache paths. Most members are OMA-DM LocURI prefixes, bare
 * setting names meant to follow such a prefix, or SyncML command templates whose numbered
 * placeholders String.Format fills, with {0} as the command ID wherever a CmdID appears. How a
 * prefix and a name join depends on which side carries the slash, and the regions differ on this,
 * so each pairing has to be checked before concatenating.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.Constant
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Contains all the constants related to Windows Profiles
    /// </summary>
    public static class ProfilePayloadConstants
    {
        /// <summary>
        /// Payload Type Key
        /// </summary>
        public const string PayloadType = "PayloadType";

        public const string UseProtectionAgentForWindows10Devices = "UseProtectionAgentForWindows10Devices";

        /// <summary>
        /// Unlike the firewall template, this Delete takes the path in two slots, {1}{2}, joined
        /// with nothing between them. For example, {1} as PolicyDeviceLockPrefix, which has no
        /// trailing slash, and {2} as DevicePasswordHistory, which starts with one, give
        /// ./Vendor/MSFT/Policy/Config/DeviceLock/DevicePasswordHistory.
        /// </summary>
        public const string DeleteLocUri = "<Delete><CmdID>{0}</CmdID>" +
            "<Item><Target><LocURI>{1}{2}</LocURI></Target></Item></Delete>";

        #region Restrictions

        /// <summary>
        /// Payload Key for Restriction of Mobile target profile.
        /// </summary>
        public const string Windows10MobileRestrictionsPayloadType = "Windows10MobileRestrictionsPayload";

        /// <summary>
        /// Payload Key for Restriction of Desktop target Profile.
        /// </summary>
        public const string Windows10DesktopRestrictionspayloadType = "Windows10DesktopRestrictionsPayload";

        /// <summary>
        /// Prefix for POLICY, which will holds the within device lock, factors and configurations.
        /// </summary>
        public const string PolicyDeviceLockPrefix = "./Vendor/MSFT/Policy/Config/DeviceLock";

        /// <summary>
        /// The slash-led constants further down, such as /DevicePasswordHistory, are the ones that
        /// join directly onto PolicyDeviceLockPrefix; these unslashed names would need a separator
        /// added.
        /// </summary>
        public const string PasswordHistory = "PasswordHistory";

        public const string MaximumNumberOfFailedAttempts = "MaximumNumberOfFailedAttempts";

        public const string DeviceLockTimeout = "DeviceLockTimeout";

        public const string MinimumPasswordLength = "MinimumPasswordLength";

        public const string MinimumDevicePasswordComplexCharacters = "MinimumDevicePasswordComplexCharacters";

        public const string IsAlphanumericDevicePasswordRequired = "IsAlphanumericDevicePasswordRequired";

        public const string DevicePasswordComplexity = "DevicePasswordComplexity";

        public const string MinimumPasswordAge = "MinimumPasswordAge";

        public const string DevicePasswordExpiration = "DevicePasswordExpiration";        

        /// <summary>
        /// Device Password history key in restriction profile.
        /// </summary>
        public const string DevicePasswordHistory = "/DevicePasswordHistory";

        /// <summary>
        /// Maximum device password failed attempts.
        /// </summary>
        public const string MaxDevicePasswordFailedAttempts = "/MaxDevicePasswordFailedAttempts";

        /// <summary>
        /// Device lock timeout, which is https://msdn.microsoft.com/en-us/library/windows/desktop/bb632178(v=vs.85).aspx#MaxInactivityTimeDeviceLock.
        /// </summary>
        public const string MaxInactivityTimeDeviceLock = "/MaxInactivityTimeDeviceLock";

        public const string MinDevicePasswordLength = "/MinDevicePasswordLength";

        public const string MinDevicePasswordComplexCharacters = "/MinDevicePasswordComplexCharacters";

        public const string AlphanumericDevicePasswordRequired = "/AlphanumericDevicePasswordRequired";

        public const string AllowSimpleDevicePassword = "/AllowSimpleDevicePassword";

        public const string DevicePasswordEnabled = "/DevicePasswordEnabled";

        /// <summary>
        /// The constant is named MinimumDevicePasswordAge, but its value is /MinimumPasswordAge,
        /// the same text as MinimumPasswordAge with a leading slash.
        /// </summary>
        public const string MinimumDevicePasswordAge = "/MinimumPasswordAge";

        /// <summary>
        /// Its value is DevicePasswordExpiration with a leading slash; only the Cmd suffix
        /// separates this constant's name from the unslashed one declared above.
        /// </summary>
        public const string DevicePasswordExpirationCmd = "/DevicePasswordExpiration";

        #endregion

        #region Network Proxy

        /// <summary>
        /// Both proxy prefixes end in a slash, so the bare names below join on directly:
        /// ProxyServerPrefix plus ProxyAddress gives
        /// ./Vendor/MSFT/NetworkProxy/ProxyServer/ProxyAddress.
        /// </summary>
        public const string ProxyPrefix = "./Vendor/MSFT/NetworkProxy/";

        public const string ProxyServerPrefix = "./Vendor/MSFT/NetworkProxy/ProxyServer/";

        public const string ProxySettingsPerUser = "ProxySettingsPerUser";

        /// <summary>
        /// AutoDetectSettingsKey and AutoDetectSettings hold different text, AutoDetectSettings and
        /// AutoDetect, so the Key constant and the node name are not interchangeable.
        /// UseProxyForLocalKey and UseProxyForLocal below follow the same split.
        /// </summary>
        public const string AutoDetectSettingsKey = "AutoDetectSettings";

        public const string AutoDetectSettings = "AutoDetect";

        public const string UseSetupScript = "UseSetupScript";

        public const string SetupScriptUrl = "SetupScriptUrl";

        public const string UseProxyServer = "UseProxyServer";

        public const string ProxyAddress = "ProxyAddress";

        public const string Exceptions = "Exceptions";

        public const string UseProxyForLocalKey = "UseProxyForLocal";

        public const string UseProxyForLocal = "UseProxyForLocalAddresses";

        #endregion  

        #region Firewall

        public const string FirewallPrefix = "./Vendor/MSFT/Firewall/MdmStore/";

        public const string GlobalPrefix = "./Vendor/MSFT/Firewall/MdmStore/Global/";

        public const string DomainPrefix = "./Vendor/MSFT/Firewall/MdmStore/DomainProfile/";

        public const string PrivatePrefix = "./Vendor/MSFT/Firewall/MdmStore/PrivateProfile/";

        public const string PublicPrefix = "./Vendor/MSFT/Firewall/MdmStore/PublicProfile/";

        /// <summary>
        /// Unlike the other firewall prefixes, these rule paths contain the literal segment
        /// FirewallRuleName and have no format placeholder.
        /// </summary>
        public const string RulesPrefix = "./Vendor/MSFT/Firewall/MdmStore/FirewallRules/FirewallRuleName/";

        public const string RulesActionPrefix = "./Vendor/MSFT/Firewall/MdmStore/FirewallRules/FirewallRuleName/Action/";

        public const string RulesAppPrefix = "./Vendor/MSFT/Firewall/MdmStore/FirewallRules/FirewallRuleName/App/";

        #endregion

        #region Personalization

        public const string PersonalizationPrefix = "./Vendor/MSFT/Personalization/";

        public const string DesktopImageUrl = "DesktopImageUrl";

        public const string LockScreenImageUrl = "LockScreenImageUrl";

        /// <summary>
        /// POLICY for start menu and taskbar configuration.
        /// </summary>
        public const string PolicyStartPrefix = "./Device/Vendor/MSFT/Policy/Config/Start/";

        public const string DeletePersonalizationImage = "<Delete><CmdID>{0}</CmdID>" +
            "<Item><Target><LocURI>./Vendor/MSFT/Personalization/{1}</LocURI></Target></Item></Delete>";

        /// <summary>
        /// The slots are {0} for the CmdID, {1} for the Start policy name appended to
        /// ./Device/Vendor/MSFT/Policy/Config/Start/, and {2} for the Data text, sent as chr with
        /// type text/plain. String.Format inserts {2} as given, so any markup in it must already be
        /// XML-escaped, as OfficeCspUninstallXml is.
        /// </summary>
        public const string ReplaceURIForXml = "<Replace><CmdID>{0}</CmdID><Item><Target><LocURI>./Device/Vendor/MSFT/Policy/Config/Start/{1}</LocURI></Target><Meta><Format xmlns=\"syncml:metinf\">chr</Format><Type>text/plain</Type></Meta><Data>{2}</Data></Item></Replace>";

        public const string DeletePolicyStart = "<Delete><CmdID>{0}</CmdID>" +
            "<Item><Target><LocURI>./Device/Vendor/MSFT/Policy/Config/Start/{1}</LocURI></Target></Item></Delete>";

        /// <summary>
        /// The Start region declares PolicyStartPrefix and PolicyLocUri with the same path, and
        /// StartLayout and StartLayoutXml with the same text, so either member of each pair gives
        /// identical output.
        /// </summary>
        public const string StartLayout = "StartLayout";

        public const string ImportEdgeAssets = "ImportEdgeAssets";

        public const string HidePeopleBar = "HidePeopleBar";

        public const string StartLayoutXml = "StartLayout";

        /// <summary>
        /// Key for Hide app list setting
        /// </summary>
        public const string HideAppList = "HideAppList";

        public const string DisableShowAppList = "DisableShowAppList";

        /// <summary>
        /// Key for Remove All Apps Button Setting
        /// </summary>
        public const string RemoveAllAppsButton = "RemoveAllAppsButton";

        /// <summary>
        /// Key for Disable context menus
        /// </summary>
        public const string DisableContextMenus = "DisableContextMenus";

        /// <summary>
        /// Key for Force Start Size Setting
        /// </summary>
        public const string ForceStartSize = "ForceStartSize";

        /// <summary>
        /// Key for Disable Pin To Taskbar Setting
        /// </summary>
        public const string NoPinningToTaskbar = "NoPinningToTaskbar";

        /// <summary>
        /// Loc URI prefix for policy.
        /// </summary>
        public const string PolicyLocUri = "./Device/Vendor/MSFT/Policy/Config/Start/";

        #endregion

        #region Unified Write Filter

        /// <summary>
        /// Each Unified Write Filter prefix ends in a slash. CurrentSession and NextSession are
        /// separate subtrees, so the same setting name yields two different paths.
        /// </summary>
        public const string UnifiedWriteFilterPrefix = "./Vendor/MSFT/UnifiedWriteFilter/";

        public const string UnifiedWriteFilterCurrentPrefix = "./Vendor/MSFT/UnifiedWriteFilter/CurrentSession/";

        public const string UnifiedWriteFilterNextPrefix = "./Vendor/MSFT/UnifiedWriteFilter/NextSession/";

        public const string UnifiedWriteFilterResetSettingsPrefix = "./Vendor/MSFT/UnifiedWriteFilter/ResetSettings/";

        public const string UnifiedWriteFilterShutDownSystemSettingsPrefix = "./Vendor/MSFT/UnifiedWriteFilter/ShutdownSystem/";

        public const string UnifiedWriteFilterRestartSystemPrefix = "./Vendor/MSFT/UnifiedWriteFilter/RestartSystem/";

        #endregion

        #region Windows Defender

        /// <summary>
        /// Bare names here do not always match the last segment of their LocUri partners.
        /// ControlledFolderAccessProtectedFolders is ProtectedFolders, while its LocUri ends in
        /// ControlledFolderAccessProtectedFolders; the same holds for AllowedApplications.
        /// </summary>
        public const string ExploitProtectionSettings = "ExploitProtectionSettings";

        public const string AttackSurfaceReductionRules = "AttackSurfaceReductionRules";

        public const string AttackSurfaceReductionRulesOptions = "AttackSurfaceReductionRulesOptions";

        public const string EnableControlledFolderAccess = "EnableControlledFolderAccess";

        public const string ControlledFolderAccessProtectedFolders = "ProtectedFolders";

        public const string ControlledFolderAccessAllowedApplications = "AllowedApplications";

        public const string EnableNetworkProtection = "EnableNetworkProtection";

        /// <summary>
        /// Exploit protection sits under Policy/Config/ExploitGuard, while the other LocUri
        /// constants in this region sit under Policy/Config/Defender.
        /// </summary>
        public const string LocUriToExploitProtectionSettings = "./Vendor/MSFT/Policy/Config/ExploitGuard/ExploitProtectionSettings";

        public const string LocUriToAttackSurfaceReductionRules = "./Vendor/MSFT/Policy/Config/Defender/AttackSurfaceReductionRules";

        public const string LocUriToEnableControlledFolderAccess = "./Vendor/MSFT/Policy/Config/Defender/EnableControlledFolderAccess";

        public const string LocUriToControlledFolderAccessProtectedFolders = "./Vendor/MSFT/Policy/Config/Defender/ControlledFolderAccessProtectedFolders";

        public const string LocUriToControlledFolderAccessAllowedApplications = "./Vendor/MSFT/Policy/Config/Defender/ControlledFolderAccessAllowedApplications";

        public const string LocUriToEnableNetworkProtection = "./Vendor/MSFT/Policy/Config/Defender/EnableNetworkProtection";


        /// <summary>
        /// The text is stored with XML entities (&amp;lt;, &amp;gt;, &amp;quot;), so inserting it
        /// into a SyncML Data element leaves it as text rather than markup. Decoded, it is a
        /// Configuration element containing Remove with All set to TRUE.
        /// </summary>
        public const string OfficeCspUninstallXml = "&lt;Configuration&gt;&lt;Remove All=&quot;TRUE&quot;/&gt;&lt;/Configuration&gt;";

        #endregion

        #region Branch Cache

        /// <summary>
        /// These templates join {0} to /Vendor with a slash, so {0} takes a context without a
        /// trailing slash. Formatting PrefixForNodeCacheDataNodeUri with ./Device, P1 and N1 gives
        /// ./Device/Vendor/MSFT/NodeCache/P1/Nodes/N1/NodeURI, whereas ./Device/ would produce a
        /// doubled slash.
        /// </summary>
        public const string PrefixForNodeCacheProviderNode = "{0}/Vendor/MSFT/NodeCache/{1}";

        public const string PrefixForNodeCacheDataNode = "{0}/Vendor/MSFT/NodeCache/{1}/Nodes/{2}";

        public const string PrefixForNodeCacheDataNodeUri = "{0}/Vendor/MSFT/NodeCache/{1}/Nodes/{2}/NodeURI";

        public const string PrefixForNodeCacheDataExpectedValue = "{0}/Vendor/MSFT/NodeCache/{1}/Nodes/{2}/ExpectedValue";

        #endregion

        public const string LicenseKey = "LicenseKey";
    }
}
