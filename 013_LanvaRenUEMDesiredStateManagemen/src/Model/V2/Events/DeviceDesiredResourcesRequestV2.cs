using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.Events
{
    /// <summary>
    /// Request body of DrlEventV2Api.DeviceDesiredResources.
    /// </summary>
    [DataContract(Name = "DeviceDesiredResourcesRequestV2")]
    public class DeviceDesiredResourcesRequestV2
    {
    }
}
