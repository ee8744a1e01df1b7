/*
 * Pairs a device UUID with the list of resources to validate for that device, serialized under
 * device_uuid and resources.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.ResourceValidation
{
    public class ResourceValidationRequestV1Model
    {
        [JsonProperty("device_uuid")]
        public Guid DeviceUuid { get; set; }

        [JsonProperty("resources")]
        public List<ResourceValidationRequest> Resources { get; set; }
    }
}
