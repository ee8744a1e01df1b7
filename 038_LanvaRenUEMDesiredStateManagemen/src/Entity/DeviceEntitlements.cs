/*
 * Collects a device's entitled resources, resource actions and supported types, with a token and
 * an evaluation timestamp kept as a string.
 */
using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public class DeviceEntitlements
    {
        public List<Resource> EntitledResources { get; set; }
        public List<ResourceAction> ResourceActions { get; set; }

        public List<ResourceType> SupportedTypes { get; set; }
        public string Token { get; set; }

        public string EvaluationTimestamp { get; set; }
    }
}
