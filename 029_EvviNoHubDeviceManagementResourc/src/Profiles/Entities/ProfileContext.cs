namespace EvviNo.Hub.DeviceManagementResources.Profiles.Entities
{
    /// <summary>
    /// Context a managed profile applies to, as the server reports it (read by name).
    /// </summary>
    public enum ProfileContext
    {
        UNKNOWN,
        USER,
        DEVICE
    }
}
