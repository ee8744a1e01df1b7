namespace EvviNo.Hub.DeviceManagementResources.TargetedSystemUpdates.Entities
{
    /// <summary>
    /// Outcome of one targeted system update operation.
    /// </summary>
    public enum TargetedSystemUpdateValidationStatusCode
    {
        TargetedSystemUpdateQueuedForInstall,
        TargetedSystemUpdateQueueForInstallFailed,
        TargetedSystemUpdateMetadataFailed,
        TargetedSystemUpdateBlocked,
        TargetedSystemUpdateStopTrackingSucceeded,
        TargetedSystemUpdateQueueForStopTrackingFailed
    }
}
