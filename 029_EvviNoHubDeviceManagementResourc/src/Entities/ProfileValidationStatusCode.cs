namespace EvviNo.Hub.DeviceManagementResources.Entities
{
    /// <summary>
    /// Outcome of installing one profile.
    /// </summary>
    public enum ProfileValidationStatusCode
    {
        Pending,
        Success,
        Installed,
        InstallationError,
        ValidationFailed,
        FailedInstall,
        FailedNotEnforced,
        FailedPrerequisites
    }
}
