/*
 * Read-only drift calculation results: actions for resources, actions for deployment policies, and
 * resources already in their desired state.
 */
using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public class DriftOutput
    {
        public IReadOnlyCollection<ResourceAction> ResourceActions { get; set; }
        public IReadOnlyCollection<ResourceDeploymentPolicyAction> DeploymentPolicyActions { get; set; }
        public IReadOnlyCollection<ResourceInDesiredState> ResourcesInDesiredState { get; set; }
    }
}
