namespace LanvaRen.UEM.SyncML.Generator.Profiles.Constant.WindowsCommandPrefix
{

    /// <summary>
    /// declaration of mandatory Windows SyncML payload command prefix
    /// which is mandatory for executing SyncML commands on Windows platform.
    /// </summary>
    public static class EdpPayload
	{
		/// <summary>
		/// Location URI of EDP Node
		/// </summary>
		public const string Base = @"./Vendor/MSFT/Policy/Config/DataProtection/";

		/// <summary>
		/// Location URI of EDP Node for Build 14267
		/// </summary>
		public const string EdpNewBase = @"./Device/Vendor/MSFT/EnterpriseDataProtection/Settings/";

		/// <summary>
		/// Location URI of EDP Node for Network
		/// </summary>
		public const string NetworkBase = @"./Vendor/MSFT/Policy/Config/NetworkIsolation/";

		/// <summary>
		/// Location URI of Win32 App Policy Node
		/// </summary>
		public const string AppPolicy = @"./Vendor/MSFT/AppLocker/EnterpriseDataProtection/{0}/EXE/Policy";

		/// <summary>
		/// Location URI of Win Metro App Policy Node
		/// </summary>
		public const string StoreAppPolicy = @"./Vendor/MSFT/AppLocker/EnterpriseDataProtection/{0}/StoreApps/Policy";

		/// <summary>
		/// Location URI of EnterpriseProtectedDomainNames Node
		/// </summary>
		public const string EnterpriseProtectedDomainNames = @"./Device/Vendor/MSFT/EnterpriseDataProtection/Settings/EnterpriseProtectedDomainNames";

		/// <summary>
		/// Location URI of EnterpriseNetworkDomainNames Node
		/// </summary>
		public const string EnterpriseNetworkDomainNames = @"./Vendor/MSFT/Policy/Config/NetworkIsolation/EnterpriseNetworkDomainNames";

		/// <summary>
		/// Location URI of EnterpriseIPRange Node
		/// </summary>
		public const string EnterpriseIPRange = @"./Vendor/MSFT/Policy/Config/NetworkIsolation/EnterpriseIPRange";

		/// <summary>
		/// Location URI of EnterpriseProxyServers Node
		/// </summary>
		public const string EnterpriseProxyServers = @"./Vendor/MSFT/Policy/Config/NetworkIsolation/EnterpriseProxyServers";

		/// <summary>
		/// Location URI of EnterpriseCloudResources Node
		/// </summary>
		public const string EnterpriseCloudResources = @"./Vendor/MSFT/Policy/Config/NetworkIsolation/EnterpriseCloudResources";

		/// <summary>
		/// Location URI of EDPShowIcons Node
		/// </summary>
		public const string EDPShowIcons = @"./Device/Vendor/MSFT/EnterpriseDataProtection/Settings/EDPShowIcons";

		/// <summary>
		/// Location URI of AllowUserDecryption Node
		/// </summary>
		public const string AllowUserDecryption = @"./Device/Vendor/MSFT/EnterpriseDataProtection/Settings/AllowUserDecryption";

		/// <summary>
		/// Location URI of RevokeOnUnenroll Node
		/// </summary>
		public const string RevokeOnUnenroll = @"./Device/Vendor/MSFT/EnterpriseDataProtection/Settings/RevokeOnUnenroll";

		/// <summary>
		/// Location URI of EDPEnforcementLevel Node
		/// </summary>
		public const string EDPEnforcementLevel = @"./Device/Vendor/MSFT/EnterpriseDataProtection/Settings/EDPEnforcementLevel";

		/// <summary>
		/// Location URI of RequireProtectionUnderLockConfig Node
		/// </summary>
		public const string RequireProtectionUnderLockConfig = @"./Device/Vendor/MSFT/EnterpriseDataProtection/Settings/RequireProtectionUnderLockConfig";

		/// <summary>
		/// Location URI of DataRecoveryCertificate Node
		/// </summary>
		public const string DataRecoveryCertificate = @"./Device/Vendor/MSFT/EnterpriseDataProtection/Settings/DataRecoveryCertificate";

		/// <summary>
		/// Location URI of AllowDirectMemoryAccess(Inter App Data Sharing) Node
		/// </summary>
		public const string AllowDirectMemoryAccess = @"./Vendor/MSFT/Policy/Config/DataProtection/AllowDirectMemoryAccess";
	}
}
