/*
 * Windows subtype of BaseExtendedProperties: one deployment method under the plural
 * deployment_methods key, data contingencies, and policy data typed as AppPolicy from the Xsd
 * namespace.
 */
using LanvaRen.UEM.SyncML.Generator.Xsd;
using Newtonsoft.Json;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.Windows
{
    public class WindowsExtendedProperties : BaseExtendedProperties
    {
        [JsonProperty("deployment_methods")]
        public DeploymentMethod DeploymentMethod { get; set; }

        [JsonProperty("data_contingencies")]
        public DataContingencies DataContingencies { get; set; }

        [JsonProperty("policy_data")]
        public AppPolicy PolicyData { get; set; }
    }
}
