using System.ComponentModel;

namespace EvviNo.Hub.Win32Agent.CbLauncherIntegration.Entities;

/// <summary>
/// Msi Install Process statuses.
/// </summary>
public enum MsiInstallationStatusType
{
    /// <summary>
    /// User Cancelled MSI Installer.
    /// </summary>
    [Description("User cancels Msi installation.")]
    InstallationCancelled = 1602,
    
    /// <summary>
    /// Msi Installation Error.
    /// </summary>
    [Description("Msi Installation Error.")]
    InstallationFatalError = 1603,

    /// <summary>
    /// Incomplete install - still suspended.
    /// </summary>
    [Description("Installation suspended, incomplete.")]
    InstallationSuspended = 1604,

    /// <summary>
    /// Msi feature identifier is not registered.
    /// </summary>
    [Description("Msi feature identifier is not registered.")]
    FeatureIdentifierNotRegisteredError = 1606,

    /// <summary>
    /// Msi component identifier is not registered.
    /// </summary>
    [Description("Msi Component identifier is not registered..")]
    ComponentIdentifierNotRegisteredError = 1607,

    /// <summary>
    /// Unknown property error.
    /// </summary>
    [Description("Unknown Property Error.")]
    UnknownPropertyError = 1608,

    /// <summary>
    /// Installation source is not available in endpoint.
    /// </summary>
    [Description("Installation source for this product is not available.")]
    InstallationSourceNotAvailableError = 1612,

    /// <summary>
    /// Installation package cannot be installed by the Windows Installer service.
    /// </summary>
    [Description("Installation package cannot be installed by the Windows Installer service.")]
    PackageNotIstallableError = 1613,

    /// <summary>
    /// Another install is already running.
    /// </summary>
    [Description("Another installation is already in progress.")]
    AnotherInstallationRunningError = 1618,

    /// <summary>
    /// Installation package could not be opened.
    /// </summary>
    [Description("Installation Package Open Failed.")]
    InstallationPackageOpenFailedError = 1619,

    /// <summary>
    /// Installation package is invalid.
    /// </summary>
    [Description("Installation Package could not be opened.")]
    InstallationPackageIvalidError = 1620,

    /// <summary>
    /// Cannot open install logs.
    /// </summary>
    [Description("Error opening installation log file.")]
    InstallationLogFailureError = 1622,

    /// <summary>
    /// Policy forbids the installation.
    /// </summary>
    [Description("Installation is forbidden by system policy.")]
    InstallationForbiddenError = 1625,

    /// <summary>
    /// Windows Installer service failed to start.
    /// </summary>
    [Description("Windows Installer service failed to start.")]
    InstallationFailedToStartError = 1631,

    /// <summary>
    /// Temp folder is either full or inaccessible.
    /// </summary>
    [Description("The Temp folder is either full or inaccessible.")]
    TempFolderNotWritableError = 1632,

    /// <summary>
    /// Installation package is not supported on this platform.
    /// </summary>
    [Description("This installation package is not supported on this platform.")]
    PlatformNotSupportedError = 1633,

    /// <summary>
    /// Patch package could not be opened.
    /// </summary>
    [Description("This patch package could not be opened.Verify that the patch package exists and is accessible.")]
    PatchPackageOpenFailedError = 1635,

    /// <summary>
    /// Patch package is invalid.
    /// </summary>
    [Description("This Patch package is invalid.")]
    InvalidPatchPackageError = 1636,

    /// <summary>
    /// Patch package cannot be processed.
    /// </summary>
    [Description("This patch package cannot be processed by the Windows Installer service.")]
    PatchPackageNotSupportedError = 1637,

    /// <summary>
    /// Another version of the product is already installed.
    /// </summary>
    [Description("Another version of this product is already installed.")]
    AnotherVersionAlreadyInstalledError = 1638,

    /// <summary>
    /// Invalid command line argument.
    /// </summary>
    [Description("Invalid command line argument.")]
    InvalidCommandLineArgsError = 1639,

    /// <summary>
    /// User is not permitted to install from a client session.
    /// </summary>
    [Description("User is not permitted to perform installations from a client session.")]
    RemoteInstallationDisallowedError = 1640,

    /// <summary>
    /// Installed, but reboot imminent SUCCESSFUL.
    /// </summary>
    [Description("A restart is initiated to complete the install.")]
    SuccessRebootInitiatedError = 1641,

    /// <summary>
    /// Installer cannot install the upgrade patch.
    /// </summary>
    [Description("Installer cannot install the upgrade patch.")]
    UpgradePatchInstallationFailedError = 1642,

    /// <summary>
    /// Patch package is not permitted by system policy.
    /// </summary>
    [Description("The patch package is not permitted by system policy.")]
    UpgradePatchNotPermittedError = 1643,

    /// <summary>
    /// Customizations are not permitted by system policy.
    /// </summary>
    [Description("One or more customizations are not permitted by system policy.")]
    InstallationTransformRejectedError = 1644,

    /// <summary>
    /// Installation from a Remote Desktop Connection is not permitted.
    /// </summary>
    [Description("Windows Installer does not permit installation from a Remote Desktop Connection.")]
    RemoteInstallationProhibitedError = 1645,

    /// <summary>
    /// Patch package is not removable.
    /// </summary>
    [Description("The patch package is not a removable patch package.")]
    PatchRemovalNotSupportedError = 1646,

    /// <summary>
    /// Patch is not applied to this product.
    /// </summary>
    [Description("The patch is not applied to this product.")]
    UnknownPatchError = 1647,

    /// <summary>
    /// Patch removal was disallowed by policy.
    /// </summary>
    [Description("Patch removal was disallowed by policy.")]
    PatchRemovalDisallowedError = 1649,

    /// <summary>
    /// Administrative user failed to apply patch.
    /// </summary>
    [Description("Administrative user failed to apply patch.")]
    ApplyPatchFailedError = 1651,

    /// <summary>
    /// Windows Installer is not accessible in Safe Mode.
    /// </summary>
    [Description("Windows Installer is not accessible when the computer is in Safe Mode.")]
    InstallerNotAccessibleError = 1652,

    /// <summary>
    /// Installation rollback has been disabled.
    /// </summary>
    [Description(" MSI Installation rollback has been disabled.")]
    InstallationRollbackDisabledError = 1653,

    /// <summary>
    /// Environment checks for OS.
    /// </summary>
    [Description(" MSI Installation is not supported on this version of Windows.")]
    InstallationNotSupportedError = 1654,

    /// <summary>
    /// Installed, but a restart is required to complete the install.
    /// </summary>
    [Description("A restart is required to complete the install.")]
    SuccessRebootRequiredError = 3010,
}
