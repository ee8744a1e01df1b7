namespace LanvaRen.UEM.SyncML.Generator.Profiles.Constant.WindowsCommandPrefix
{

    /// <summary>
    /// declaration of mandatory Windows SyncML payload command prefix
    /// which is mandatory for executing SyncML commands on Windows platform.
    /// </summary>
    public static class RestrictionPayload
    {

        /// <summary>
        /// Location URI of OperatingSystem Node.
        /// To retrieve device OS version
        /// </summary>
        public const string PrefixToFetchDeviceOsVersion = @"./cimv2/Win32_OperatingSystem/Win32_OperatingSystem=%40/Version";

        /// <summary>
        /// Location URI to enable/disable device Smart Screen
        /// </summary>
        public const string LocUriToAccessDeviceSmartScreen = @"./cimv2/MDM_Restrictions/MDM_Restrictions.Key=%221%22/SmartScreenEnabled";

        /// <summary>
        /// Location URI to enable/disable device Data Roaming
        /// </summary>
        public const string LocUriToAccessDataRoaming = @"./cimv2/MDM_Restrictions/MDM_Restrictions.Key=%221%22/DataRoamingEnabled";

        /// <summary>
        /// Location URI to fetch current User Account Control Status
        /// </summary>
        public const string LocUriToCheckCurrentUserAccessControlLevel = @"./cimv2/MDM_Restrictions/MDM_Restrictions.Key=%221%22/UserAccountControlStatus";

        /// <summary>
        /// Location URI to enable/disable access to DD2 Projection Screen i.e. Projection Pane
        /// </summary>
        public const string LocUriToAccessProjectionPane = @"./Vendor/MSFT/Policy/Config/Experience/AllowProjectionPane";

        /// <summary>
        /// Location URI to enable/disable MDM UnEnrollment
        /// </summary>
        public const string LocUriToAccessMdmUnEnrollment = @"./Vendor/MSFT/Policy/Config/Experience/AllowManualMDMUnenrollment";

        /// <summary>
		/// Location URI to enable/disable Add provisioning package
		/// </summary>
		public const string LocUriToAccessAddProvisioningPackage = @"./Vendor/MSFT/Policy/Config/Security/AllowAddProvisioningPackage";

        /// <summary>
		/// Location URI to enable/disable Fixed purpose device mode
		/// </summary>
		public const string LocUriToAccessFixedPurposeDeviceMode = @"./Vendor/MSFT/Policy/Config/System/AllowFixedPurposeDeviceMode";

        /// <summary>
		/// Location URI to enable/disable Location
		/// </summary>
		public const string LocUriToAccessLocation = @"./Vendor/MSFT/Policy/Config/System/AllowLocation";

        /// <summary>
		/// Location URI to enable/disable Remove provisioning package
		/// </summary>
		public const string LocUriToAccessRemoveProvisioningPackage = @"./Vendor/MSFT/Policy/Config/Security/AllowRemoveProvisioningPackage";

        /// <summary>
		/// Location URI to enable/disable Telemetry
		/// </summary>
		public const string LocUriToAccessTelemetry = @"./Vendor/MSFT/Policy/Config/System/AllowTelemetry";

        /// <summary>
		/// Location URI to enable/disable connected microsoft account search 
		/// </summary>
		public const string LocUriToAllowPolicyForConnectedAccount = @"./cimv2/MDM_SecurityStatusUser/MDM_SecurityStatusUser.Key=%221%22/ConnectedAccountPolicy";

        /// <summary>
		/// Location URI to fetch whether Microsoft Account is optional for using Modern Applications or not.   
		/// </summary>
		public const string LocUriToAllowMicrosoftAccountsUseModernApplications = @"./cimv2/MDM_SecurityStatus/MDM_SecurityStatus.Key=%221%22/IsMicrosoftAccountOptional";

        /// <summary>
		/// Location URI to enable/disable require provisioning package signature 
		/// </summary>
		public const string LocUriToAccessRequireProvisioningPackageSignature = @"./Vendor/MSFT/Policy/Config/Security/RequireProvisioningPackageSignature";

        /// <summary>
		/// Location URI to enable/disable require retrieve health certificate on boot 
		/// </summary>
		public const string LocUriToAccessRetrieveHealthCertificateOnBoot = @"./Vendor/MSFT/Policy/Config/Security/RequireRetrieveHealthCertificateOnBoot";

        /// <summary>
		/// Location URI to enable/disable Autoplay 
		/// </summary>
		public const string LocUriToAccessAutoPlay = @"./Vendor/MSFT/Policy/Config/Settings/AllowAutoPlay";

        /// <summary>
		/// Location URI to enable/disable Data Sense 
		/// </summary>
		public const string LocUriToAccessDataSense = @"./Vendor/MSFT/Policy/Config/Settings/AllowDataSense";

        /// <summary>
		/// Location URI to enable/disable Date and time 
		/// </summary>
		public const string LocUriToAccessDateTime = @"./Vendor/MSFT/Policy/Config/Settings/AllowDateTime";

        /// <summary>
		/// Location URI to enable/disable Language 
		/// </summary>
		public const string LocUriToAccessLanguage = @"./Vendor/MSFT/Policy/Config/Settings/AllowLanguage";

        /// <summary>
		/// Location URI to enable/disable Power Sleep 
		/// </summary>
		public const string LocUriToAccessPowerSleep = @"./Vendor/MSFT/Policy/Config/Settings/AllowPowerSleep";

        /// <summary>
		/// Location URI to enable/disable Region 
		/// </summary>
		public const string LocUriToAccessRegion = @"./Vendor/MSFT/Policy/Config/Settings/AllowRegion";

        /// <summary>
		/// Location URI to enable/disable SignIn options 
		/// </summary>
		public const string LocUriToAccessSignInOptions = @"./Vendor/MSFT/Policy/Config/Settings/AllowSignInOptions";

        /// <summary>
		/// Location URI to enable/disable VPN
		/// </summary>
		public const string LocUriToAccessVpn = @"./Vendor/MSFT/Policy/Config/Settings/AllowVPN";

        /// <summary>
		/// Location URI to enable/disable Workplace
		/// </summary>
		public const string LocUriToAccessWorkplace = @"./Vendor/MSFT/Policy/Config/Settings/AllowWorkplace";

        /// <summary>
		/// Location URI to enable/disable Your Account
		/// </summary>
		public const string LocUriToAccessYourAccount = @"./Vendor/MSFT/Policy/Config/Settings/AllowYourAccount";

        /// <summary>
		/// Location URI to enable/disable Bluetooth
		/// </summary>
		public const string LocUriToAccessBluetooth = @"./Vendor/MSFT/Policy/Config/Connectivity/AllowBluetooth";

        /// <summary>
		/// Location URI to enable/disable Bluetooth advertising
		/// </summary>
		public const string LocUriToAccessAdvertising = @"./Vendor/MSFT/Policy/Config/Bluetooth/AllowAdvertising";

        /// <summary>
		/// Location URI to enable/disable Bluetooth discovery mode
		/// </summary>
		public const string LocUriToAccessDiscoverableMode = @"./Vendor/MSFT/Policy/Config/Bluetooth/AllowDiscoverableMode";

        /// <summary>
		/// Location URI to enable/disable Bing images storage in vision search for building search index
		/// </summary>
		public const string LocUriToAccessBingVisionSearchImageStoring = @"./Vendor/MSFT/Policy/Config/Search/AllowStoringImagesFromVisionSearch";

        /// <summary>
        /// Location URI to enable/disable Camera
        /// </summary>
        public const string LocUriToAccessCamera = @"./Vendor/MSFT/Policy/Config/Camera/AllowCamera";

        /// <summary>
		/// Location URI to enable/disable Cortana
		/// </summary>
		public const string LocUriToAccessCortana = @"./Vendor/MSFT/Policy/Config/Experience/AllowCortana";

        /// <summary>
		/// Location URI to enable/disable Device Discovery
		/// </summary>
		public const string LocUriToAccessDeviceDiscovery = @"./Vendor/MSFT/Policy/Config/Experience/AllowDeviceDiscovery";


        /// <summary>
		/// Location URI to approximate amount of phone memory that is left in the optimized start menu layout
		/// </summary>
		public const string LocUriToAccessForceStartScreenSize = @"./Vendor/MSFT/Policy/Config/Start/ForceStartSize";

        /// <summary>
		/// Location URI to enable/disable Ime Logging
		/// </summary>
		public const string LocUriToAccessImeLogging = @"./Vendor/MSFT/Policy/Config/TextInput/AllowIMELogging";

        /// <summary>
		/// Location URI to enable/disable Ime network access
		/// </summary>
		public const string LocUriToAccessImeNetworkAccess = @"./Vendor/MSFT/Policy/Config/TextInput/AllowIMENetworkAccess";

        /// <summary>
		/// Location URI to enable/disable search to use location
		/// </summary>
		public const string LocUriToAccessSearchToUseLocation = @"./Vendor/MSFT/Policy/Config/Search/AllowSearchToUseLocation";

        /// <summary>
		/// Location URI to enable/disable storage card
		/// </summary>
		public const string LocUriToAccessStorageCard = @"./Vendor/MSFT/Policy/Config/System/AllowStorageCard";

        /// <summary>
		/// Location URI to enable/disable MyAccount sync off device
		/// </summary>
		public const string LocUriToAccessSyncMySettings = @"./Vendor/MSFT/Policy/Config/Experience/AllowSyncMySettings";

        /// <summary>
		/// Location URI to enable/disable toasts
		/// </summary>
		public const string LocUriToAccessToasts = @"./Vendor/MSFT/Policy/Config/AboveLock/AllowToasts";

        /// <summary>
		/// Location URI to enable/disable windows indexer
		/// </summary>
		public const string LocUriToAccessWindowsIndexer = @"./Vendor/MSFT/Policy/Config/Search/AllowWindowsIndexer";

        /// <summary>
		/// Location URI to enable/disable windows tips
		/// </summary>
		public const string LocUriToAccessWindowsTips = @"./Vendor/MSFT/Policy/Config/Experience/AllowWindowsTips";

        /// <summary>
		/// Location URI to enable/disable installation of all trusted applications
		/// </summary>
		public const string LocUriToAccessAllTrustedApps = @"./Vendor/MSFT/Policy/Config/ApplicationManagement/AllowAllTrustedApps";

        /// <summary>
		/// Location URI to enable/disable App Store auto updates
		/// </summary>
		public const string LocUriToAccessAppStoreAutoUpdates = @"./Vendor/MSFT/Policy/Config/ApplicationManagement/AllowAppStoreAutoUpdate";

        /// <summary>
		/// Location URI to enable/disable developer unlock
		/// </summary>
		public const string LocUriToAccessDeveloperUnlock = @"./Vendor/MSFT/Policy/Config/ApplicationManagement/AllowDeveloperUnlock";

        /// <summary>
		/// Location URI to enable/disable Game DVR
		/// </summary>
		public const string LocUriToAccessGameDvr = @"./Vendor/MSFT/Policy/Config/ApplicationManagement/AllowGameDVR";

        /// <summary>
		/// Location URI to enable/disable Shared User app data
		/// </summary>
		public const string LocUriToAccessSharedUserAppData = @"./Vendor/MSFT/Policy/Config/ApplicationManagement/AllowSharedUserAppData";

        /// <summary>
        /// Location URI to enable/disable auto connect to wi-fi sense hotspots
        /// </summary>
        public const string LocUriToAccessAutoConnectToWiFiSenseHotspots = @"./Vendor/MSFT/Policy/Config/WiFi/AllowAutoConnectToWiFiSenseHotspots";

        /// <summary>
        /// Location URI to enable/disable Cellular data roaming
        /// </summary>
        public const string LocUriToAccessCellularDataRoaming = @"./Vendor/MSFT/Policy/Config/Connectivity/AllowCellularDataRoaming";

        /// <summary>
        /// Location URI to enable/disable Internet sharing
        /// </summary>
        public const string LocUriToAccessInternetSharing = @"./Vendor/MSFT/Policy/Config/WiFi/AllowInternetSharing";

        /// <summary>
        /// Location URI to enable/disable Vpn over cellular
        /// </summary>
        public const string LocUriToAccessVpnOverCellular = @"./Vendor/MSFT/Policy/Config/Connectivity/AllowVPNOverCellular";

        /// <summary>
        /// Location URI to enable/disable Vpn roaming over cellular
        /// </summary>
        public const string LocUriToAccessVpnRoamingOverCellular = @"./Vendor/MSFT/Policy/Config/Connectivity/AllowVPNRoamingOverCellular";

        /// <summary>
        /// Location URI to enable/disable Wi-Fi hotspot reporting
        /// </summary>
        public const string LocUriToAccessWiFiHotSpotReporting = @"./Vendor/MSFT/Policy/Config/WiFi/AllowWiFiHotSpotReporting";

        /// <summary>
        /// Location URI to enable/disable Cookies
        /// </summary>
        public const string LocUriToAccessCookies = @"./Vendor/MSFT/Policy/Config/Browser/AllowCookies";

        /// <summary>
        /// Location URI to enable/disable Developer tools
        /// </summary>
        public const string LocUriToAccessDeveloperTools = @"./Vendor/MSFT/Policy/Config/Browser/AllowDeveloperTools";

        /// <summary>
        /// Location URI to enable/disable Do not track
        /// </summary>
        public const string LocUriToAccessDoNotTrack = @"./Vendor/MSFT/Policy/Config/Browser/AllowDoNotTrack";

        /// <summary>
        /// Location URI to enable/disable Password manager
        /// </summary>
        public const string LocUriToAccessPasswordManager = @"./Vendor/MSFT/Policy/Config/Browser/AllowPasswordManager";

        /// <summary>
        /// Location URI to enable/disable Popups
        /// </summary>
        public const string LocUriToAccessPopups = @"./Vendor/MSFT/Policy/Config/Browser/AllowPopups";

        /// <summary>
        /// Location URI to enable/disable Search suggestions in address bar
        /// </summary>
        public const string LocUriToAccessSearchSuggestionsInAddressBar = @"./Vendor/MSFT/Policy/Config/Browser/AllowSearchSuggestionsinAddressBar";

        /// <summary>
        /// Location URI to enable/disable Smart screen
        /// </summary>
        public const string LocUriToAccessSmartScreen = @"./Vendor/MSFT/Policy/Config/Browser/AllowSmartScreen";

        /// <summary>
        /// Location URI to enable/disable Send intranet traffic
        /// </summary>
        public const string LocUriToAccessSendIntranetTrafficToInternetExplorer = @"./Vendor/MSFT/Policy/Config/Browser/SendIntranetTraffictoInternetExplorer";

        /// <summary>
		/// Location URI to enable/disable Enterprise site list
		/// </summary>
		public const string LocUriToAccessEnterpriseSiteListUrl = @"./Vendor/MSFT/Policy/Config/Browser/EnterpriseModeSiteList";

        /// <summary>
		/// Location URI to enable/disable Auto Fill
		/// </summary>
		public const string LocUriToAccessAutofill = @"./Vendor/MSFT/Policy/Config/Browser/AllowAutofill";

        /// <summary>
		/// Location URI to configure app data to limited on SD card
		/// </summary>
		public const string LocUriToRestrictAppDataToSystemVolume = @"./Vendor/MSFT/Policy/Config/ApplicationManagement/RestrictAppDataToSystemVolume";

        /// <summary>
		/// Location URI to configure app to limited on SD card
		/// </summary>
		public const string LocUriToRestrictAppToSystemVolume = @"./Vendor/MSFT/Policy/Config/ApplicationManagement/RestrictAppToSystemVolume";
    }
}
