/*
 * Adds only a deployment mode to the base Entitlement.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public class UpdatePolicyEntitlement : Entitlement
    {
        public DeploymentMode DeploymentMode { get; set; }
    }
}
