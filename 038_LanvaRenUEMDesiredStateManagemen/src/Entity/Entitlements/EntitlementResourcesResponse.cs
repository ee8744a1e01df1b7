/*
 * Groups entitlements by resource type, along with the evaluation timestamp as text and the
 * resource types covered.
 */
using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.Entitlements;

public class EntitlementResourcesResponse
{
    public IDictionary<ResourceType, IEnumerable<Entitlement>> Entitlements { get; set; }
    public string EvaluationTimeStamp { get; set; }
    public IEnumerable<ResourceType> SupportedTypes { get; set; }
}
