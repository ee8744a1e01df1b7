/*
 * Pass-through filter that returns the same sequence instance it was given; the factory uses it
 * for every resource type except workflows.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements
{
    public class EntitledDefaultResourceFilter : IEntitledResourceFilter
    {
        public IEnumerable<Entitlement> FilterEntitlements(IEnumerable<Entitlement> existingEntilements)
        {
            return existingEntilements;
        }
    }
}
