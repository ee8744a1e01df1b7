/*
 * Response serialized with Newtonsoft that lists resources and overrides; the customer UUID is
 * nullable so it can be absent.
 */
using System;
using System.Collections.Generic;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public class EntitlementsResponse
    {
        [JsonProperty("resources")] public List<Resource> Resources { get; set; }

        [JsonProperty("overrides")] public IEnumerable<OverrideModel> Overrides { get; set; }

        [JsonProperty("customer_uuid")] public Guid? CustomerUuid { get; set; }
    }
}
