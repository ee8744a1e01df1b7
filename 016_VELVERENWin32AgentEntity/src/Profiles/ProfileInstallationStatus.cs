namespace VELVEREN.Win32.Agent.Entity.Profiles
{
    /// <summary>
    /// Represents profile installation status.
    /// </summary>
    public enum ProfileInstallationStatus
    {
        INSTALL_SUCCESSFUL = 0,
        INSTALL_FAILED = 1,
        REMOVED = 2
    }
}
