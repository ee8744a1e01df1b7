using System;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
[ExcludeFromCodeCoverage]
public sealed class ProductComplianceEntity
{
    public Guid ProductUuid { get; set; }

    public int ProductVersion { get; set; }

    /// <summary>
    /// COMPLIANT or FAILED.
    /// </summary>
    public string Status { get; set; }
}
