using System;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
[ExcludeFromCodeCoverage]
public sealed class DeviceApplication
{
    /// <summary>
    /// Gets or sets the application (bundle) identifier.
    /// </summary>
    public string BundleIdentifier { get; set; }

    /// <summary>
    /// Gets or sets the version.
    /// </summary>
    /// <value>The version.</value>
    public string Version { get; set; }

    /// <summary>
    /// Gets or sets the application name.
    /// </summary>
    /// <value>The name.</value>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the size in bytes.
    /// </summary>
    /// <value>The application size.</value>
    public long? AppSize { get; set; }

    /// <summary>
    /// Gets or sets the dynamic size in bytes.
    /// </summary>
    /// <value>The dynamic size.</value>
    public long? DynamicSize { get; set; }

    /// <summary>
    /// Gets or sets whether the application is a system application.
    /// </summary>
    public bool? IsSystemApp { get; set; }

    /// <summary>
    /// Gets or sets the application source.
    /// </summary>
    public string Source { get; set; }

    /// <summary>
    /// application build version
    /// </summary>
    public string BuildVersion { get; set; }

    /// <summary>
    /// Gets or sets the Apple application source.
    /// </summary>
    public short? AppleApplicationSource { get; set; }

    /// <summary>
    /// Gets or sets if an update is available for the application
    /// </summary>
    public bool? HasUpdateAvailable { get; set; }

    /// <summary>
    /// Gets or sets the version code.
    /// </summary>
    /// <value>The version number.</value>
    public long? VersionCode { get; set; }

    /// <summary>
    /// Gets or sets the app hash.
    /// </summary>
    public string AppHash { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether provisioning should be enabled
    /// </summary>
    /// <value>
    ///   <c>true</c> if [provisioning enabled]; otherwise, <c>false</c>.
    /// </value>
    public bool IsProvisioningEnabled { get; set; }

    /// <summary>
    /// Gets or sets application type detected on fluent side
    /// </summary>
    public string ApplicationType { get; set; }

    /// <summary>
    /// Gets or sets whether the application is assigned at the device scope.
    /// </summary>
    public bool IsDeviceScope { get; set; }

    /// <summary>
    /// Gets or sets application uuid.
    /// </summary>
    public Guid ApplicationUuid { get; set; }

    /// <summary>
    /// Gets or sets a value indicating if app is installed or not on device
    /// </summary>
    /// <value><c>true</c> if app is installed; otherwise, <c>false</c>.</value>
    public bool IsInstalled { get; set; }
}
