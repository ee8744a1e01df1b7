using System;
using System.Diagnostics.CodeAnalysis;
using LanvaRen.UEM.SchemaRegistry.V1.ApplicationNs;
using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
[ExcludeFromCodeCoverage]
public sealed class InstalledDeploymentPolicy
{
    public string AppDeploymentVersionUUID { get; set; }

    public Guid ParentResourceUuid { get; set; }

    public ApplicationDeploymentParameters DeploymentParameters { get; set; }

    public IAdpDeliveryGroup AdpDeliveryGroup { get; set; }
}
