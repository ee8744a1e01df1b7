namespace EvviNo.Hub.DeviceManagementResources.TargetedSystemUpdates.Entities
{
    /// <summary>
    /// Why a targeted system update operation failed.
    /// </summary>
    public enum TargetedSystemUpdateErrorCode
    {
        SfdNotInstalled,
        MetadataFailed,
        ErrorFromSfd
    }
}
