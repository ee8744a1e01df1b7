namespace EvviNo.Hub.DeviceManagementResources.Profiles.Entities
{
    /// <summary>
    /// Why a profile install failed, carried in a ProfileResultDescription.
    /// </summary>
    public enum ProfileErrorCode
    {
        Success,
        CommandShellExecutionError,
        MdmEnrollmentError,
        MDMProfileInstallationError,
        GPOProfileInstallationRebootRequired,
        GPOProfileInstallationError,
        ScriptLetProfileInstallationError,
        WifiInstallationError,
        ApplyProfileExecutionError,
        MDMClientUuidMissing
    }
}
