/*
 * Declares the numeric identifiers of an execution plan's states and events as two enums.
 * ExecutionPlanState gives each state an explicit value from -1 to 4. ExecutionPlanEventId is a
 * uint enum grouped by base value: a low block counting from 1, and blocks based at 0x80000000,
 * 0xC0000000, 0xD0000000, 0x81000000 and 0x82000000.
 */
namespace EvviNo.Hub.SfdAgent.Deployment
{
    public enum ExecutionPlanState
    {
        /// <summary>
        /// Because None is -1, default(ExecutionPlanState) is Unstarted (0), not None, so a
        /// zero-initialized field reads as Unstarted.
        /// </summary>
        None = -1,
        Unstarted = 0,
        Suspended = 1,
        Running = 2,
        Aborted = 3,
        Completed = 4, // The deployment finished successfully
    }

    public enum ExecutionPlanEventId : uint
    {
        QueryDeploymentHost = 0x00000001,
        StartExecuting = 0x00000002,
        StopExecuting = 0x00000003,
        StartRollback = 0x00000004,
        StopRollback = 0x00000005,
        LogMessage = 0x00000006,
        FatalError = 0x00000007,
        OperationQueued = 0x00000008,

        #region Error events
        /// <summary>
        /// Error and other events share the 0x80000000 base, so offsets +1 to +25 form one sequence
        /// from 0x80000001 to 0x80000019. C# permits duplicate enum values, so a new member here
        /// needs +26 to stay distinct.
        /// </summary>
        DownloadFailed = 0x80000000 + 1,
        ExecutionFailed = 0x80000000 + 2,
        #endregion

        #region Other events
        QueryCanDownload = 0x80000000 + 3,
        QueryCanExecute = 0x80000000 + 4,
        AfterExecution = 0x80000000 + 5,
        BeforeExecution = 0x80000000 + 6,
        AfterRollback = 0x80000000 + 7,
        Initializing = 0x80000000 + 8,
        QueryAllowUserInstall = 0x80000000 + 9,
        RebootRequired = 0x80000000 + 10,
        ExecutionDeferral = 0x80000000 + 11,
        QueryInstallCount = 0x80000000 + 12,
        QueryDependencyInstallCount = 0x80000000 + 13,
        QueryReferencedDependencies = 0x80000000 + 14,
        QuerySuspendState = 0x80000000 + 15,
        DeploymentFinalState = 0x80000000 + 16,
        QueryIsRequiredApp = 0x80000000 + 17,
        QueryHideNotifications = 0x80000000 + 18,
        SyncContext = 0x80000000 + 19,

        FirstDetectionFailure = 0x80000000 + 20,
        QueryIsInstalled = 0x80000000 + 21,
        QueryDependencyIsInstalled = 0x80000000 + 22,
        QueryLastDetectionTime = 0x80000000 + 23,
        DependencyDetectionStateUpdated = 0x80000000 + 24,
        DependencyDetectionCompleted = 0x80000000 + 25,
        DeploymentRecordUpdated = 0xC0000000 + 1,
        DeploymentManagerWait = 0xC0000000 + 2,
        DownloadProgressNotify = 0xC0000000 + 3,
        DeploymentDeferralNotify = 0xC0000000 + 4,

        ExecStatePreNotify = 0xD0000000 + 1,
        ExecStatePostNotify = 0xD0000000 + 2,
        #endregion

        #region Help string constants
        /// <summary>
        /// 0x81000005 differs from AfterExecution (0x80000005) only in the 0x01000000 bit, and
        /// AfterDeploy (0x82000005) only in 0x02000000. The low offsets repeat across these blocks
        /// while every value stays unique.
        /// </summary>
        AfterDownload = 0x81000005,
        BeforeDownload = 0x81000006,
        AfterDeploy = 0x82000005,
        BeforeDeploy = 0x82000006,
        #endregion
    }
}
