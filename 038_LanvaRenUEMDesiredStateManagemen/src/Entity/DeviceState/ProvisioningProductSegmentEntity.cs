using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
[ExcludeFromCodeCoverage]
public sealed class ProvisioningProductSegmentEntity
{
    public IReadOnlyCollection<ProductComplianceEntity> Compliance { get; set; }

    public IReadOnlyCollection<ProvisioningProductJobEntity> Jobs { get; set; }
}
