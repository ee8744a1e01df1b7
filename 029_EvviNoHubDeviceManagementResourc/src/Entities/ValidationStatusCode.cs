namespace EvviNo.Hub.DeviceManagementResources.Entities
{
    /// <summary>
    /// Outcome of installing or removing one application.
    /// </summary>
    public enum ValidationStatusCode
    {
        ApplicationInstalled,
        ApplicationsDeferredInstall,
        ApplicationQueueForInstall,
        ApplicationQueueForInstallFailed,
        ApplicationMetadataFailed,
        ApplicationBlocked,
        ApplicationUninstalled,
        ApplicationQueueForUninstall,
        ApplicationQueueForUnInstallSuccessful,
        ApplicationQueueForUnInstallFailed
    }
}
