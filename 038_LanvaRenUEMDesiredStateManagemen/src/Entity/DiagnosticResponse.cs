/*
 * Returns an untyped diagnostic object alongside the entitlement response.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity.Entitlements;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public class DiagnosticResponse
    {
        public object EsDiagnostic { get; set; }
        public EntitlementResponse EntitlementResponse { get; set; }
    }
}
