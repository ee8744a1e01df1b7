/*
 * Entitlement subtype for baselines: adds a blob hash, an LGPO customization flag, a template
 * name, and a creation time kept as a string.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity.Entitlements;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public class BaselineEntitlement : Entitlement
    {
        public string BlobHash { get; set; }

        public bool IsLgpoBaselineWithoutCustomization { get; set; }

        public string ResourceTemplateName { get; set; }

        public string ResourceCreatedAt { get; set; }
    }
}
