using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1
{
    /// <summary>
    /// Response of ResourceActionsV1Api.GetDeviceActionsForResources.
    /// </summary>
    [DataContract(Name = "DeviceResourcesActionResponseV1Model")]
    public class DeviceResourcesActionResponseV1Model
    {
    }
}
