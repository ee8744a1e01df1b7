namespace LanvaRen.UEM.DeviceSampling.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using LanvaRen.UEM.Extensions.Json;
    using System.Text.Json.Serialization;


    /// <summary>
    /// Describes possible managed statuses
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<ManagedStatus>))]
    public enum ManagedStatus
    {
        /// <summary>
        /// Needs Redemption
        /// </summary>
        NeedsRedemption = 1,
        /// <summary>
        /// Redeeming
        /// </summary>
        Redeeming = 2,
        /// <summary>
        /// Prompting
        /// </summary>
        Prompting = 3,
        /// <summary>
        /// Installing
        /// </summary>
        Installing = 4,
        /// <summary>
        /// Managed
        /// </summary>
        Managed = 5,
        /// <summary>
        /// MDMRemoved
        /// </summary>
        MDMRemoved = 7,
        /// <summary>
        /// Managed But Uninstalled
        /// </summary>
        ManagedButUninstalled = 8,
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 11,
        /// <summary>
        /// User Installed App
        /// </summary>
        UserInstalledApp = 12,
        /// <summary>
        /// User Rejected
        /// </summary>
        UserRejected = 9,
        /// <summary>
        /// Failed
        /// </summary>
        Failed = 10,
        /// <summary>
        /// Install Command ReadyForDevice
        /// </summary>
        InstallCommandReadyForDevice = 13,
        /// <summary>
        /// Pending Removal
        /// </summary>
        PendingRemoval = 14,
        /// <summary>
        /// License Not Available
        /// </summary>
        LicenseNotAvailable = 15,
        /// <summary>
        /// Queued
        /// </summary>
        Queued = 16,
        /// <summary>
        /// Prompting For Login
        /// </summary>
        PromptingForLogin = 17,
        /// <summary>
        /// Updating
        /// </summary>
        Updating = 18,
        /// <summary>
        /// User Installed
        /// </summary>
        UserInstalled = 19,
        /// <summary>
        /// Rejected
        /// </summary>
        Rejected = 20,
        /// <summary>
        /// Pending Release
        /// </summary>
        PendingRelease = 21,
        /// <summary>
        /// Management Rejected
        /// </summary>
        ManagementRejected = 22,
        /// <summary>
        /// Prompting For Management
        /// </summary>
        PromptingForManagement = 23,
        /// <summary>
        /// Install Command Dispatched
        /// </summary>
        InstallCommandDispatched = 24,
        /// <summary>
        /// Download In Progress
        /// </summary>
        DownloadInProgress = 25,
        /// <summary>
        /// Download Failed
        /// </summary>
        DownloadFailed = 26,
        /// <summary>
        /// Criteria Missing
        /// </summary>
        CriteriaMissing = 27,
        /// <summary>
        /// Remove App Command In Held State
        /// </summary>
        RemoveAppCommandInHeldState = 28,
        /// <summary>
        /// Command Acknowledged
        /// </summary>
        CommandAcknowledged = 29,
        /// <summary>
        /// Command Failed
        /// </summary>
        CommandFailed = 30,
        /// <summary>
        /// Remove Application Failed
        /// </summary>
        RemoveApplicationFailed = 31,
        /// <summary>
        /// Request Rejected
        /// </summary>
        RequestRejected = 32,
        /// <summary>
        /// Request Error
        /// </summary>
        RequestError = 33,
        /// <summary>
        /// Pending Approval
        /// </summary>
        PendingApproval = 34,
        /// <summary>
        /// Request Expired
        /// </summary>
        RequestExpired = 35,
        /// <summary>
        /// Final Detection Failed
        /// </summary>
        FinalDetectionFailed = 36,
        /// <summary>
        /// Device Eligibility Check Failed
        /// </summary>
        DeviceEligibilityCheckFailed = 37,
        /// <summary>
        /// Execution Failed
        /// </summary>
        ExecutionFailed = 38,
        /// <summary>
        /// Dependent App Validation Failed
        /// </summary>
        DependentAppValidationFailed = 39,
        /// <summary>
        /// Checking Device Eligibility
        /// </summary>
        CheckingDeviceEligibility = 40,
        /// <summary>
        /// Validating Dependent Apps
        /// </summary>
        ValidatingDependentApps = 41,
        /// <summary>
        /// Pending Reboot
        /// </summary>
        PendingReboot = 42,
        /// <summary>
        /// App Install Deferred
        /// </summary>
        AppInstallDeferred = 43,
        /// <summary>
        /// Partially Installed
        /// </summary>
        PartiallyInstalled = 44,
        /// <summary>
        /// Prompting For Update
        /// </summary>
        PromptingForUpdate = 45,
        /// <summary>
        /// Prompting For Update Login
        /// </summary>
        PromptingForUpdateLogin = 46,
        /// <summary>
        /// Update Rejected
        /// </summary>
        UpdateRejected = 47,
        /// <summary>
        /// Validating Purchase
        /// </summary>
        ValidatingPurchase = 48,
        /// <summary>
        /// Validating Update
        /// </summary>
        ValidatingUpdate = 49,
        /// <summary>
        /// Download Scheduled
        /// </summary>
        DownloadScheduled = 50,
        /// <summary>
        /// Install Scheduled
        /// </summary>
        InstallScheduled = 51,
        /// <summary>
        /// Installed (as reported back by a scheduled app installation)
        /// </summary>
        INSTALLED = 52,
    }
}
