using System.Diagnostics.CodeAnalysis;
using LanvaRen.UEM.DesiredStateManagement.Utilities;
using ManagedStatus = LanvaRen.UEM.DeviceSampling.Models.ManagedStatus;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
[ExcludeFromCodeCoverage]
public sealed class ManagedApplication
{
    public string BundleIdentifier { get; set; }

    public ManagedStatus Status { get; set; }

    public string AppDeploymentVersionUUID { get; set; }

    public string BuildVersion { get; set; }

    public string Version { get; set; }

    public bool IsDeviceScope { get; set; }

    public bool? IsSystemApp { get; set; }

    /// <summary>
    /// The device reports the app as not under management (user installed, rejected or still prompting).
    /// </summary>
    public bool IsNotManaged() => ManagedStatusHelper.IsUnmanaged(Status);

    /// <summary>
    /// The last installation failed or the app was removed, so it has to be installed again.
    /// </summary>
    public bool RequiresInstallationOnDevice() => ManagedStatusHelper.IsInstallationFailed(Status);
}
