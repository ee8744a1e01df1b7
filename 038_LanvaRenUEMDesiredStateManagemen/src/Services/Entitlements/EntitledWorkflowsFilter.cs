/*
 * Lazily drops device-trust workflow entitlements from a sequence. Each non-null element must be a
 * WorkflowEntitlement or enumeration throws, and null elements are kept.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using System.Collections.Generic;
using System.Linq;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements
{
    public class EntitledWorkflowsFilter : IEntitledResourceFilter
    {
        public IEnumerable<Entitlement> FilterEntitlements(IEnumerable<Entitlement> existingEntilements)
        {
            return existingEntilements.Where(resourceEntitlement => ((WorkflowEntitlement)resourceEntitlement)?.WorkflowType != WorkflowType.DeviceTrust);
        }
    }
}
