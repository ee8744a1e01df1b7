namespace EvviNo.Hub.DeviceManagementResources.Profiles.Entities
{
    /// <summary>
    /// Status of a managed profile as the server reports it (read by name). Holds the profile
    /// statuses the schema registry lists for a device profile, and the confirmed install the
    /// migration looks for.
    /// </summary>
    public enum ServerProfileStatus
    {
        UNKNOWN,
        CORRUPTED,
        INSTALLED,
        INSTALL_FAILED,
        PENDING_INFORMATION,
        PENDING_INSTALL,
        PENDING_REMOVAL,
        REMOVED,
        CONFIRMED_INSTALL,
        UNCONFIRMED_INSTALL,
        UNCONFIRMED_REMOVAL
    }
}
