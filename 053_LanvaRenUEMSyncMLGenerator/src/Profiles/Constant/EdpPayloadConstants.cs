namespace LanvaRen.UEM.SyncML.Generator.Profiles.Constant
{
    /// <summary>
    /// Contains all the constants realted to Windows EDP profile
    /// </summary>
    public static class EdpPayloadConstants
    {        
        /// <summary>
        /// LocationUri to Enterprise App Type node
        /// </summary>
        public const string Apptype = "EnterpriseAppTypes";

        /// <summary>
        /// LocationUri to Enterprise App Type value
        /// </summary>
        public const string AppValue = "EnterpriseAppTypeValues";

        /// <summary>       
        /// LocationUri to Data Protection Level node
        /// </summary>
        public const string DataProtectionLevel = "ApplicationDataProtectionLevel";

        /// <summary>
        /// LocationUri to Data Recovery node
        /// </summary>
        public const string DataRecoveryCertificateId = "DataRecoveryCertificateId";

        /// <summary>
        /// LocationUri to Enterprise App Names node
        /// </summary>
        public const string EnterpriseAppNames = "EnterpriseAppNames";

        /// <summary>
        /// LocationUri to Enterprise Cloud Resources node
        /// </summary>
        public const string EnterpriseCloudResources = "EnterpriseCloudResources";

        /// <summary>
        /// LocationUri to Enterprise IP node
        /// </summary>
        public const string EnterpriseIpRange = "EnterpriseIPRange";

        /// <summary>
        /// LocationUri to Enterprise Network Domain Names node
        /// </summary>
        public const string EnterpriseNetworkDomainNames = "EnterpriseNetworkDomainNames";

        /// <summary>
        /// LocationUri to Enterprise Protected Domain Names
        /// </summary>
        public const string EnterpriseProtectedDomainNames = "EnterpriseProtectedDomainNames";

        /// <summary>
        /// LocationUri to Enterprise Proxy Servers node.
        /// </summary>
        public const string EnterpriseProxyServers = "EnterpriseProxyServers";

        /// <summary>
        /// LocationUri to Exempt List node
        /// </summary>
        public const string ExemptList = "Exempt";

        /// <summary>
        /// LocationUri to Primary Domain node
        /// </summary>
        public const string PrimaryDomain = "PrimaryDomain";

        /// <summary>
        /// The name omits the "Enable" prefix that the value carries, so the node string is
        /// "EnableProtectionUnderLock".
        /// </summary>
        public const string ProtectionUnderLock = "EnableProtectionUnderLock";

        /// <summary>
        /// LocationUri to Revoke on Unenroll node
        /// </summary>
        public const string RevokeOnUnenroll = "RevokeOnUnenroll";

        /// <summary>
        /// LocationUri to RMS Template Id node
        /// </summary>
        public const string RmsTemplateId = "RmsTemplateId";

        /// <summary>
        /// LocationUri to Show EDP Icons.
        /// </summary>
        public const string ShowEdpIcons = "ShowEdpIcons";

        /// <summary>
        /// These three keys are settings names under the same EDP settings node as the entries
        /// above.
        /// </summary>
        public const string AllowAzureRms = "AllowAzureRms";

        public const string AllowDirectMemoryAccess = "AllowDirectMemoryAccess";

        public const string AllowUserDecryption = "AllowUserDecryption";

        /// <summary>
        /// This base path ends with a slash, so a setting name is appended directly with no
        /// separator.
        /// </summary>
        public const string EdpNewBase = "./Device/Vendor/MSFT/EnterpriseDataProtection/Settings/";

        /// <summary>
        /// This is a full LocURI rather than a key, so it must not be appended to EdpNewBase, which
        /// already carries the same path.
        /// </summary>
        public const string EDPEnforcementLevel = "./Device/Vendor/MSFT/EnterpriseDataProtection/Settings/EDPEnforcementLevel";
    }
}
