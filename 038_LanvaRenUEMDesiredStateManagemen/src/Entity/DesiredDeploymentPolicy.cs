/*
 * Links a deployment version, kept as a string, to the parent resource's UUID and package
 * identifier, with deployment parameters and a delivery group.
 */
using System;
using LanvaRen.UEM.SchemaRegistry.V1.ApplicationNs;
using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public class DesiredDeploymentPolicy
    {
        public string AppDeploymentVersionUUID { get; set; }
        public Guid ParentResourceUuid { get; set; }
        public string ParentResourcePackageIdentifier { get; set; }
        public ApplicationDeploymentParameters DeploymentParameters { get; set; }
        public IAdpDeliveryGroup AdpDeliveryGroup { get; set; }
    }
}
