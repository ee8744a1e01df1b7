namespace EvviNo.Hub.Win32Agent.ClientCommunication.Events.AppDeploymentOperations.Enums
{
    /// <summary>
    /// Installation state of an application as reported to the hub app; the numbers follow the hub app's install status.
    /// </summary>
    public enum ApplicationDeploymentStatus
    {
        Unknown = 0,
        Queued = 1,
        Downloading = 2,
        Downloaded = 3,
        Installing = 4,
        Installed = 6,
        Uninstalling = 9,
        Uninstalled = 10,
        InstallFailed = 13,
        DownloadFailed = 14,
        CatastrophicFailure = 15,
        UninstallFailed = 17,
        UninstallCatastrophicFailure = 18,
        Aborted = 20,
        DownloadScheduled = 22,
        InstallScheduled = 23,
        None = 66,
    }
}
