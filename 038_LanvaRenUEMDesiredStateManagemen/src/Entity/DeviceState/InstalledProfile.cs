using System.Diagnostics.CodeAnalysis;
using LanvaRen.UEM.SchemaRegistry.V1.DeviceNs;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
[ExcludeFromCodeCoverage]
public sealed class InstalledProfile
{
    public string ProfileUuid { get; set; }

    public string Version { get; set; }

    public string Identifier { get; set; }

    public bool IsProvisioningEnabled { get; set; }

    public string ManagementType { get; set; }

    public bool IsManaged { get; set; }

    public string Name { get; set; }

    public SupportedDeviceProfileContext? Context { get; set; }

    public bool? IsSystemProfile { get; set; }

    public bool? IsOrphan { get; set; }

    public ResourceDeliveryMethod? DeliveryMethod { get; set; }
}
