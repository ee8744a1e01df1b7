/*
 * Entitlement subtype that adds a context type and a string of payload keys.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity.Entitlements;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public class AssetEntitlement : Entitlement
    {
        public ContextType Context { get; set; }

        public string PayloadKeys { get; set; }
    }
}
