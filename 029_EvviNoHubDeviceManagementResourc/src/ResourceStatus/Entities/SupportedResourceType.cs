namespace EvviNo.Hub.DeviceManagementResources.ResourceStatus.Entities
{
    /// <summary>
    /// Type of the resource a version-one resource status reports on.
    /// </summary>
    public enum SupportedResourceType
    {
        APPS = 1
    }
}
