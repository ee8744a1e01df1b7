namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.Enums
{
    /// <summary>
    /// Status of a managed application as the agent works it out from its deployment state.
    /// </summary>
    public enum AppStatus
    {
        UNKNOWN,
        QUEUED,
        DOWNLOAD_SCHEDULED,
        DOWNLOAD_IN_PROGRESS,
        DOWNLOAD_FAILED,
        CHECKING_DEVICE_ELIGIBILITY,
        DEVICE_ELIGIBILITY_CHECK_FAILED,
        VALIDATING_DEPENDENT_APPS,
        DEPENDENT_APP_VALIDATION_FAILED,
        INSTALL_SCHEDULED,
        APP_INSTALL_DEFERRED,
        INSTALLING,
        EXECUTION_FAILED,
        FINAL_DETECTION_FAILED,
        PENDING_REBOOT,
        INSTALLED,
        MANAGED,
        FAILED,
        PENDING_REMOVAL,
        MDM_REMOVED,
        USER_INSTALLED_APP,
        NEEDS_REDEMPTION,
        REDEEMING,
        PROMPTING,
    }
}
