/*
 * Every status has a fixed explicit number from 0 to 46 with no gaps. The DmApplicationUninstaller
 * status checks and the installer interfaces take these values to classify an app's state. A new
 * member needs the next free number so that existing values stay the same.
 */
namespace EvviNo.Hub.DeviceManagementResources.Apps
{
    /// <summary>
    /// Status of App
    /// </summary>
    public enum ApplicationStatusReason
    {
        /// <summary>
        /// As the zero value, Undefined is what an uninitialised field or
        /// default(ApplicationStatusReason) holds.
        /// </summary>
        Undefined = 0,
        NeedsRedemption = 1,
        Redeeming = 2,
        Prompting = 3,
        Installing = 4,
        Managed = 5,
        MDMRemoval = 6,
        MDMRemoved = 7,
        ManagedButUninstalled = 8,
        UserRejected = 9,
        Failed = 10,
        Unknown = 11,
        UserInstalledApp = 12,
        InstallCommandReadyForDevice = 13,
        PendingRemoval = 14,
        LicenseNotAvailable = 15,
        AwaitingInstallOnDevice = 16,
        PromptingForLogin = 17,
        Updating = 18,
        UserInstalled = 19,
        Rejected = 20,
        PendingRelease = 21,
        ManagementRejected = 22,
        PromptingForManagement = 23,
        InstallCommandDispatched = 24,
        DownloadInProgress = 25,
        DownloadFailed = 26,
        CriteriaMissing = 27,
        RemoveAppCommandInHeldState = 28,
        CommandAcknowledged = 29,
        CommandFailed = 30,
        RemoveApplicationFailed = 31,
        RequestRejected = 32,
        RequestError = 33,
        PendingApproval = 34,
        RequestExpired = 35,
        FinalDetectionFailed = 36,
        DeviceEligibilityCheckFailed = 37,
        ExecutionFailed = 38,
        DependentAppValidationFailed = 39,
        CheckingDeviceEligibility = 40,
        ValidatingDependentApps = 41,
        PendingReboot = 42,
        AppInstallDeferred = 43,
        PartiallyInstalled = 44,
        DownloadScheduled = 45,
        InstallScheduled = 46,
        // Named by AppTaskScheduleHandler as the default when the agent reports no status; next free number.
        NotInstalled = 47,
    }
}
