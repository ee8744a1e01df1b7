using System;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// None is -1 so zero stays a real operation, Install.
    /// </summary>
    public enum OperationType
    {
        None = -1,
        Install,
        Uninstall,
        Detect,
    }

    /// <summary>
    /// Byte-sized bit flags: all six bits must fit in 8 bits, which leaves room for two more.
    /// </summary>
    [Flags]
    public enum ExecutionStatus : byte
    {
        None = 0,
        Successful = 0x1,
        Reboot = 0x2,
        /// <summary>
        /// A forced reboot is written as Reboot | PerformReboot, which is 0x6.
        /// </summary>
        PerformReboot = 0x4, // OR'd with 0x2 when we need to perform reboot
        Deferred = 0x8,
        MsiAlreadyRunning = 0x10,
        UrlExpired = 0x20,
    }

    /// <summary>
    /// Bit flags stored as a uint with the queued operation; each new flag needs the next free bit.
    /// </summary>
    [Flags]
    public enum OperationFlags : uint
    {
        None = 0,
            
        DeleteCacheOnComplete = 0x00000001,
        IgnoreReboots = 0x00000002, // Ignore UWP (SFD v1) restart/reboot options
        AllowUserInstall = 0x00000004,
        MarkAppRequired = 0x00000008,
        HideNotifications = 0x00000010,
        HubAppsSyncNeeded = 0x00000020,
        HubAppOperationsSyncNeeded = 0x00000040,
        HideDetectAppNotification = 0x00000080,
        IgnoreRollback = 0x00000100,
        RequiredAppCheckTask = 0x00000200,
        IsPreviouslyInstalled = 0x00000400, // Assumed to be installed by comparison with Deploy-V1/Apps.
        DelayOperationQueuedNotification = 0x00000800,
        SuppressNotificationForInstall = 0x00001000, 
        ForceRemoval = 0x00002000, // Mark health check failed apps to be force removed at device reboot.
        ForceInstall = 0x00004000, // Mark health check failed apps to be force installed agian after removal at device reboot.
        RetainAborted = 0x00008000, // Keep an aborted operation's record (OperationQueue).
        Ephemeral = 0x00010000, // The record is not deleted on close (OperationContext).
        Volatile = 0x00020000, // Kept in the volatile store, not deleted on close (OperationContext).
    }

    /// <summary>
    /// Each stage owns a block of 0x100: low byte 0 means in progress, 1 failed, 2 succeeded, with
    /// extra pending states after that. The top two bits mark the overall result.
    /// </summary>
    public enum OperationStatus : uint
    {
        /// <summary>
        /// uint.MaxValue stands for no status, because zero already means the operation is queued.
        /// </summary>
        None = uint.MaxValue,

        DeploymentOperationQueued = 0x0,
        ParentDeploymentFailed = 0x1,
        PendingParentDeploymentRetry = 0x2,

        FirstDetectionInProgress = 0x100,
        FirstDetectionFailed = 0x101,
        FirstDetectionSuccessful = 0x102,

        CheckReferenceCountInProgress = 0x200,
        CheckReferenceCountFailed = 0x201,
        CheckReferenceCountSuccessful = 0x202,

        RequirementsEvaluationInProgress = 0x300,
        RequirementsEvaluationFailed = 0x301,
        RequirementsEvaluationSuccessful = 0x302,

        DependenciesInProgress = 0x400,
        DependenciesFailed = 0x401,
        DependenciesSuccessful = 0x402,
        DependenciesRetry = 0x403, // Typically indicates one of the dependencies is not running, or a recoverable error.

        SanitizeCacheInProgress = 0x500,
        SanitizeCacheFailed = 0x501,
        SanitizeCacheSuccessful = 0x502,

        /// <summary>
        /// Download stage uses a different order: 0x600 is pending network and 0x601 is in
        /// progress.
        /// </summary>
        PendingNetworkConnectivity = 0x600,
        DownloadContentInProgress = 0x601,
        PendingDownloadRetry = 0x602,
        DownloadContentFailed = 0x603,
        DownloadContentSuccessful = 0x604,
        DownloadScheduled = 0x605,

        TransformCacheInProgress = 0x700,
        TransformCacheFailed = 0x701,
        TransformCacheSuccessful = 0x702,


        /// <summary>
        /// Exec stage likewise starts at 0x800 with pending user session.
        /// </summary>
        PendingUserSession = 0x800,
        ExecDeploymentInProgress = 0x801,
        PendingExecDeploymentRetry = 0x802,
        ExecDeploymentFailed = 0x803,
        ExecDeploymentSuccessful = 0x804,
        PendingReboot = 0x805,

        PendingQueryExecDeferral = 0x806,
        ExecDeploymentDeferred = 0x807,
        ExecInstallScheduled = 0x808,

        FinalDetectionInProgress = 0x900,
        FinalDetectionFailed = 0x901,
        FinalDetectionSuccessful = 0x902,

        /// <summary>
        /// Operation outcome in the top two bits: 0x40000000 failed, 0x80000000 succeeded, both
        /// bits together suspended.
        /// </summary>
        DeploymentOperationFailed = 0x40000000,
        DeploymentOperationSucceeded = 0x80000000,
        DeploymentOperationSuspended = 0xC0000000,
    }

    /// <summary>
    /// None is zero, so a missing stored value reads as no pending state.
    /// </summary>
    public enum PendingState
    {
        None = 0,
        NetworkConnectivity, // Usually indicates offline
        DownloadRetry,
        UserSession,
        ExecRetry,
        Reboot,
        PolicyDenied,
        PendingExecDeferred,
        ExecDeferred,
        Dependencies,
        UrlExpired,
        InstallScheduled,
        DownloadScheduled,
    }
}
