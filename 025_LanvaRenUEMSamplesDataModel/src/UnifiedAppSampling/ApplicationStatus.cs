/*
 * Declares the application status codes carried in unified app samples, as a protobuf-style enum
 * whose integer values are the stored and transmitted identity of each state. Each value from 0 to
 * 43 carries an OriginalName attribute, which Google.Protobuf reflection uses to tie the C# member
 * to its upper-case proto name, for example Managed to MANAGED. The last two members, 44 and 45,
 * carry no such attribute. The numbers run contiguously from 0 to 45 with no gaps or duplicates,
 * so renumbering any member changes what already-stored or already-sent values decode to.
 */
namespace LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling
{
    /// <summary>
    /// Application Status based on Install State of the Block.
    /// Statuses are based on App Status Option in the Lanvaren Database.
    /// </summary>
    public enum ApplicationStatus
    {
        /// <summary>
        ///  APPLICATION_STATUS_UNKNOWN
        /// </summary>
        [global::Google.Protobuf.Reflection.OriginalName("APPLICATION_STATUS_UNKNOWN")]
        Unknown = 0,
        /// <summary>
        /// Real states start at 1, so a field left unset, which protobuf reads as 0, lands on
        /// Unknown rather than on any of these.
        /// </summary>
        [global::Google.Protobuf.Reflection.OriginalName("NEEDS_REDEMPTION")]
        NeedsRedemption = 1,
        [global::Google.Protobuf.Reflection.OriginalName("REDEEMING")]
        Redeeming = 2,
        [global::Google.Protobuf.Reflection.OriginalName("PROMPTING")]
        Prompting = 3,
        [global::Google.Protobuf.Reflection.OriginalName("INSTALLING")]
        Installing = 4,
        [global::Google.Protobuf.Reflection.OriginalName("MANAGED")]
        Managed = 5,
        [global::Google.Protobuf.Reflection.OriginalName("MDM_REMOVAL")]
        MdmRemoval = 6,
        [global::Google.Protobuf.Reflection.OriginalName("MDM_REMOVED")]
        MdmRemoved = 7,
        [global::Google.Protobuf.Reflection.OriginalName("MANAGED_BUT_UNINSTALLED")]
        ManagedButUninstalled = 8,
        [global::Google.Protobuf.Reflection.OriginalName("USER_REJECTED")]
        UserRejected = 9,
        /// <summary>
        /// Failed is only one of several failure codes: DownloadFailed, CommandFailed,
        /// RemoveApplicationFailed, FinalDetectionFailed, DeviceEligibilityCheckFailed,
        /// ExecutionFailed and DependentAppValidationFailed each have their own number, so a check
        /// for any failure must list them all.
        /// </summary>
        [global::Google.Protobuf.Reflection.OriginalName("FAILED")]
        Failed = 10,
        /// <summary>
        /// UserInstalledApp is distinct from UserInstalled at 18; the two numbers are never
        /// interchangeable, so mapping code must handle each.
        /// </summary>
        [global::Google.Protobuf.Reflection.OriginalName("USER_INSTALLED_APP")]
        UserInstalledApp = 11,
        [global::Google.Protobuf.Reflection.OriginalName("INSTALL_COMMAND_READY_FOR_DEVICE")]
        InstallCommandReadyForDevice = 12,
        [global::Google.Protobuf.Reflection.OriginalName("PENDING_REMOVAL")]
        PendingRemoval = 13,
        [global::Google.Protobuf.Reflection.OriginalName("LICENSE_NOT_AVAILABLE")]
        LicenseNotAvailable = 14,
        [global::Google.Protobuf.Reflection.OriginalName("QUEUED")]
        Queued = 15,
        [global::Google.Protobuf.Reflection.OriginalName("PROMPTING_FOR_LOGIN")]
        PromptingForLogin = 16,
        [global::Google.Protobuf.Reflection.OriginalName("UPDATING")]
        Updating = 17,
        [global::Google.Protobuf.Reflection.OriginalName("USER_INSTALLED")]
        UserInstalled = 18,
        /// <summary>
        /// Rejected, UserRejected (9), ManagementRejected (21) and RequestRejected (31) are four
        /// separate codes; matching on one does not catch the others.
        /// </summary>
        [global::Google.Protobuf.Reflection.OriginalName("REJECTED")]
        Rejected = 19,
        [global::Google.Protobuf.Reflection.OriginalName("PENDING_RELEASE")]
        PendingRelease = 20,
        [global::Google.Protobuf.Reflection.OriginalName("MANAGEMENT_REJECTED")]
        ManagementRejected = 21,
        [global::Google.Protobuf.Reflection.OriginalName("PROMPTING_FOR_MANAGEMENT")]
        PromptingForManagement = 22,
        /// <summary>
        /// Numeric order is not a lifecycle order, so compare statuses by equality, never by range:
        /// InstallCommandReadyForDevice is 12 and InstallCommandDispatched is 23, with unrelated
        /// states between them.
        /// </summary>
        [global::Google.Protobuf.Reflection.OriginalName("INSTALL_COMMAND_DISPATCHED")]
        InstallCommandDispatched = 23,
        [global::Google.Protobuf.Reflection.OriginalName("DOWNLOAD_IN_PROGRESS")]
        DownloadInProgress = 24,
        [global::Google.Protobuf.Reflection.OriginalName("DOWNLOAD_FAILED")]
        DownloadFailed = 25,
        [global::Google.Protobuf.Reflection.OriginalName("CRITERIA_MISSING")]
        CriteriaMissing = 26,
        [global::Google.Protobuf.Reflection.OriginalName("REMOVE_APP_COMMAND_IN_HELD_STATE")]
        RemoveAppCommandInHeldState = 27,
        [global::Google.Protobuf.Reflection.OriginalName("COMMAND_ACKNOWLEDGED")]
        CommandAcknowledged = 28,
        [global::Google.Protobuf.Reflection.OriginalName("COMMAND_FAILED")]
        CommandFailed = 29,
        [global::Google.Protobuf.Reflection.OriginalName("REMOVE_APPLICATION_FAILED")]
        RemoveApplicationFailed = 30,
        [global::Google.Protobuf.Reflection.OriginalName("REQUEST_REJECTED")]
        RequestRejected = 31,
        [global::Google.Protobuf.Reflection.OriginalName("REQUEST_ERROR")]
        RequestError = 32,
        [global::Google.Protobuf.Reflection.OriginalName("PENDING_APPROVAL")]
        PendingApproval = 33,
        [global::Google.Protobuf.Reflection.OriginalName("REQUEST_EXPIRED")]
        RequestExpired = 34,
        [global::Google.Protobuf.Reflection.OriginalName("FINAL_DETECTION_FAILED")]
        FinalDetectionFailed = 35,
        [global::Google.Protobuf.Reflection.OriginalName("DEVICE_ELIGIBILITY_CHECK_FAILED")]
        DeviceEligibilityCheckFailed = 36,
        [global::Google.Protobuf.Reflection.OriginalName("EXECUTION_FAILED")]
        ExecutionFailed = 37,
        [global::Google.Protobuf.Reflection.OriginalName("DEPENDENT_APP_VALIDATION_FAILED")]
        DependentAppValidationFailed = 38,
        [global::Google.Protobuf.Reflection.OriginalName("CHECKING_DEVICE_ELIGIBILITY")]
        CheckingDeviceEligibility = 39,
        [global::Google.Protobuf.Reflection.OriginalName("VALIDATING_DEPENDENT_APPS")]
        ValidatingDependentApps = 40,
        [global::Google.Protobuf.Reflection.OriginalName("PENDING_REBOOT")]
        PendingReboot = 41,
        [global::Google.Protobuf.Reflection.OriginalName("APP_INSTALL_DEFERRED")]
        AppInstallDeferred = 42,
        /// <summary>
        /// PartiallyInstalled is the last member that carries an OriginalName; members after it
        /// have no proto name for reflection to report.
        /// </summary>
        [global::Google.Protobuf.Reflection.OriginalName("PARTIALLY_INSTALLED")]
        PartiallyInstalled = 43,
        // The managed app sample reports it (next free number: the code does not settle one).
        NotInstalled = 44,
        // The unified app list sample reports managed apps so (next free number: the code does not settle one).
        Installed = 45,
    }
}
