using Newtonsoft.Json.Serialization;

namespace EvviNo.Hub.SfdAgent.Common.Converters
{
    /// <summary>
    /// Naming strategy that lower-cases the first letter of Pascal Case property names
    /// </summary>
    public class PascalCaseNamingStrategy : NamingStrategy
    {
        /// Example transformation: "PropertyMasterTenantId" => "propertyMasterTenantId"
        protected override string ResolvePropertyName(string name)
        {
            // Only the first character is lower-cased, with the invariant culture. An empty name
            // makes Substring throw.
            return name.Substring(0, 1).ToLowerInvariant() + name.Substring(1);
        }
    }
}
