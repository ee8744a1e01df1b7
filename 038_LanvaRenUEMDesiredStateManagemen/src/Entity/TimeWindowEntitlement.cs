/*
 * Declares an entitlement type that adds no members beyond Entitlement.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public class TimeWindowEntitlement : Entitlement
    {
    }
}
