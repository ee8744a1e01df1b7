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
        ApplicationQueueForUnInstallFailed,

        // Named by the workflow's application step executors; numbered after the highest value.
        InsufficientDiskSpace,
        IncompatibleDevice,
        OverAppCountLimit,
        DeviceIsQuarantined,
        ValidationPassed,
        ValidationFailed,
        ComputingValidationStatus
    }
}
