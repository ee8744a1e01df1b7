/*
 * Holds the firewall profile's constants: numeric settings kept as strings, such as the
 * not-configured marker -1 and the true value 1, a few global setting key names, and a SyncML
 * Delete template.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.Constant
{
    /// <summary>
    /// File that contains all the constants Firewall profile
    /// </summary>
    public static class FirewallPayloadConstants
    {
        public const int InterfaceTypesCount = 4;
        public const string NotConfigured = "-1";

        public const string IntegerTrue = "1";

        public const string CustomProtocol = "9000";

        public const string DoNotProcessThisGlobalKey = "GlobalConfigureSaIdleTime";

        public const string GlobalSaIdleTimeKey = "GlobalSaIdleTime";

        /// <summary>
        /// The format slots are {0} for the CmdID and {1} for the rule name: formatting with 3 and
        /// RuleA targets ./Vendor/MSFT/Firewall/MdmStore/FirewallRules/RuleA.
        /// </summary>
        public const string DeleteNodeXml = "<Delete><CmdID>{0}</CmdID>" +
            "<Item><Target><LocURI>./Vendor/MSFT/Firewall/MdmStore/FirewallRules/{1}</LocURI></Target></Item></Delete>";

        public const string GlobalDisableStatefulFtpKey = "GlobalDisableStatefulFtp";

        public const string GlobalOpportunisticallyMatchAuthSetPerKMKey = "GlobalOpportunisticallyMatchAuthSetPerKM";

        public const string Name = "Name";

        public const string FirewallRules = "FirewallRules";
    }
}
