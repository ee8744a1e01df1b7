/*
 * Lists the setting names used by the restriction profile, grouped roughly as device management
 * and provisioning, privacy and system settings, Bluetooth, apps and storage, cellular and VPN,
 * and browser options. Each value repeats its constant name except AllowRoamingData, so the name
 * otherwise shows the exact text that must match.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.Constant
{
    /// <summary>
    /// Static class that has all the restriction constants
    /// </summary>
    public static class RestrictionPayloadConstants
    {
        public const string AllowUserBlockOfProjectionPane = "AllowUserBlockOfProjectionPane";

        /// <summary>
        /// AllowMdmUnEnrollment keeps a capital E inside UnEnrollment, which a case-sensitive
        /// comparison requires.
        /// </summary>
        public const string AllowMdmUnEnrollment = "AllowMdmUnEnrollment";

        public const string EnableSmartScreen = "EnableSmartScreen";

        public const string UserAccountControlSetting = "UserAccountControlSetting";

        /// <summary>
        /// The value begins with a lowercase a, unlike the constant name and every other value
        /// here; an ordinal, case-sensitive comparison treats allowRoamingData and AllowRoamingData
        /// as different strings.
        /// </summary>
        public const string AllowRoamingData = "allowRoamingData";

        public const string AllowAddProvisioningPackage = "AllowAddProvisioningPackage";

        public const string AllowLocation = "AllowLocation";

        public const string AllowRemoveProvisioningPackage = "AllowRemoveProvisioningPackage";

        /// <summary>
        /// The same text as AutomaticUpdatesV2PayloadConstant.AllowTelemetry, so the string alone
        /// does not show which profile's setting it is.
        /// </summary>
        public const string AllowTelemetry = "AllowTelemetry";

        public const string RequireProvisioningPackageSignature = "RequireProvisioningPackageSignature";

        public const string AllowAutoPlay = "AllowAutoPlay";

        public const string AllowDataSense = "AllowDataSense";

        public const string AllowDateTime = "AllowDateTime";

        public const string AllowLanguage = "AllowLanguage";

        public const string AllowPowerSleep = "AllowPowerSleep";

        public const string AllowSignInOptions = "AllowSignInOptions";

        /// <summary>
        /// AllowVpn is a prefix of both AllowVpnOverCellular and AllowVpnRoamingOverCellular, so a
        /// StartsWith test on AllowVpn would match all three; only an exact comparison separates
        /// them.
        /// </summary>
        public const string AllowVpn = "AllowVpn";

        public const string AllowWorkplace = "AllowWorkplace";

        public const string AllowYourAccount = "AllowYourAccount";

        public const string AllowBluetooth = "AllowBluetooth";

        public const string AllowAdvertising = "AllowAdvertising";

        public const string AllowDiscoverableMode = "AllowDiscoverableMode";

        public const string AllowCamera = "AllowCamera";

        public const string AllowCortana = "AllowCortana";

        public const string AllowDeviceDiscovery = "AllowDeviceDiscovery";

        public const string AllowImeLogging = "AllowImeLogging";

        public const string AllowImeNetworkAccess = "AllowImeNetworkAccess";

        public const string AllowSearchToUseLocation = "AllowSearchToUseLocation";

        public const string AllowStorageCard = "AllowStorageCard";

        public const string AllowSyncMySettings = "AllowSyncMySettings";

        public const string AllowWindowsTips = "AllowWindowsTips";

        public const string AllowAllTrustedApps = "AllowAllTrustedApps";

        public const string AllowAppStoreAutoUpdates = "AllowAppStoreAutoUpdates";

        public const string AllowDeveloperUnlock = "AllowDeveloperUnlock";

        public const string AllowGameDvr = "AllowGameDvr";

        /// <summary>
        /// Key to identify whether payload is for Allow Shared User App Data
        /// </summary>
        public const string AllowSharedUserAppData = "AllowSharedUserAppData";

        /// <summary>
        /// RestrictAppDataToSystemVolume and RestrictAppToSystemVolume differ only by Data, and
        /// neither is a prefix of the other, so each needs its own exact match.
        /// </summary>
        public const string RestrictAppDataToSystemVolume = "RestrictAppDataToSystemVolume";

        public const string RestrictAppToSystemVolume = "RestrictAppToSystemVolume";

        public const string AllowAutoConnectToWifiHotspots = "AllowAutoConnectToWifiHotspots";

        public const string AllowCellularDataOnRoaming = "AllowCellularDataOnRoaming";

        public const string AllowInternetSharing = "AllowInternetSharing";

        public const string AllowVpnOverCellular = "AllowVpnOverCellular";

        public const string AllowVpnRoamingOverCellular = "AllowVpnRoamingOverCellular";

        public const string AllowAutofill = "AllowAutofill";

        /// <summary>
        /// Unlike its neighbours, this name keeps an underscore in both the identifier and the
        /// value, Allow_Cookies, so matching the text AllowCookies fails.
        /// </summary>
        public const string Allow_Cookies = "Allow_Cookies";

        public const string AllowDeveloperTools = "AllowDeveloperTools";

        public const string AllowDoNotTrack = "AllowDoNotTrack";

        public const string AllowPasswordManager = "AllowPasswordManager";

        /// <summary>
        /// Key to identify whether payload is Allow Pop Ups
        /// </summary>
        public const string AllowPopups = "AllowPopups";

        /// <summary>
        /// Key to identify whether payload is Allow Region
        /// </summary>
        public const string AllowRegion = "AllowRegion";

        public const string AllowSearchSuggestionsInAddressBar = "AllowSearchSuggestionsInAddressBar";

        /// <summary>
        /// AllowSmartScreen and EnableSmartScreen near the top are separate names that both end in
        /// SmartScreen.
        /// </summary>
        public const string AllowSmartScreen = "AllowSmartScreen";

        public const string SendIntranetTrafficToInternetExplorer = "SendIntranetTrafficToInternetExplorer";

        public const string EnterpriseSiteListUrl = "EnterpriseSiteListUrl";
    }
}
