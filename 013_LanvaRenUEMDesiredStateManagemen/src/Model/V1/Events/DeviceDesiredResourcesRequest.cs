using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.Events
{
    /// <summary>
    /// A device's desired resource list (DrlEventV1Api.DeviceDesiredResources).
    /// </summary>
    [DataContract(Name = "DeviceDesiredResourcesRequest")]
    public class DeviceDesiredResourcesRequest
    {
        public DeviceDesiredResourcesRequest(DeviceContext deviceContext = default(DeviceContext), List<DeviceDesiredResourceModel> desiredResources = default(List<DeviceDesiredResourceModel>), List<ResourceType> evaluatedResourceTypes = default(List<ResourceType>))
        {
            this.DeviceContext = deviceContext;
            this.DesiredResources = desiredResources;
            this.EvaluatedResourceTypes = evaluatedResourceTypes;
        }

        [DataMember(Name = "device_context", EmitDefaultValue = false)]
        public DeviceContext DeviceContext { get; set; }

        [DataMember(Name = "desired_resources", EmitDefaultValue = false)]
        public List<DeviceDesiredResourceModel> DesiredResources { get; set; }

        [DataMember(Name = "evaluated_resource_types", EmitDefaultValue = false)]
        public List<ResourceType> EvaluatedResourceTypes { get; set; }
    }
}
