namespace EvviNo.Hub.DeviceManagementResources.ResourceStatus.Entities
{
    /// <summary>
    /// Action of a version-one resource status.
    /// </summary>
    public enum ResourceActionType
    {
        INSTALL = 1,
        REMOVE
    }
}
