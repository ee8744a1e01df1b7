namespace VELVEREN.Win32.Agent.Entity.Profiles
{
    /// <summary>
    /// Represents profile installation status.
    /// </summary>
    public enum ProfileInstallationStatus
    {
        INSTALL_SUCCESSFUL = 0,
        INSTALL_FAILED = 1,
        REMOVED = 2,
        UnmanagedNotAssigned = 3,
        // Names the callers use for the members above.
        INSTALL_SUCCESS = INSTALL_SUCCESSFUL,
        Success = INSTALL_SUCCESSFUL,
        Installed = INSTALL_SUCCESSFUL,
        Failed = INSTALL_FAILED,
        Failure = INSTALL_FAILED,
        Uninstalled = REMOVED,
        UnInstalled = REMOVED,
    }
}
