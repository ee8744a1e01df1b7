using System;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
[ExcludeFromCodeCoverage]
public sealed class ProvisioningProductJobEntity
{
    public Guid Uuid { get; set; }

    public Guid ProductUuid { get; set; }

    public int ProductVersion { get; set; }

    public string Log { get; set; }

    /// <summary>
    /// A <see cref="DevicePolicyJobStatus"/> name.
    /// </summary>
    public string Status { get; set; }

    public int RetryCount { get; set; }

    public bool IsForceReprocess { get; set; }
}
