/*
 * Holds the outcome of resolving entitlement targets: the resolved resources plus error messages,
 * both starting as empty lists rather than null.
 */
using System.Collections.Generic;
using LanvaRen.UEM.DesiredStateManagement.Entity.Entitlements;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements
{
    public class EntitlementTargetResult
    {
        public List<EntitlementResource> EntitlementResources { get; set; } = new List<EntitlementResource>();
        public List<string> Errors { get; set; } = new List<string>();
    }
}
