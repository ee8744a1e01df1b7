namespace EvviNo.Hub.DeviceManagementResources.Events.Entities
{
    /// <summary>
    /// Type of a device event; sent as its name.
    /// </summary>
    public enum EventType
    {
        INSTALL_APPLICATION_FAILED,
        REMOVE_APPLICATION_FAILED,
        INSTALL_TARGETED_SYSTEM_UPDATE_FAILED,
        STOP_TRACKING_TARGETED_SYSTEM_UPDATE_FAILED
    }
}
