using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// Category of an action (the discriminator of the action models).
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum ActionCategoryV2
    {
        [EnumMember(Value = "ADMIN_ACTION")]
        ADMINACTION = 1,

        [EnumMember(Value = "RESOURCE_ACTION")]
        RESOURCEACTION = 2,

        [EnumMember(Value = "RESOURCE_DEPLOYMENT_POLICY_ACTION")]
        RESOURCEDEPLOYMENTPOLICYACTION = 3
    }
}
