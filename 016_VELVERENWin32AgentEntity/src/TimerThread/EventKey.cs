/*
 * Keys that tell timer-driven events apart. No member sets a value, so each takes its position:
 * General is 0, BitlockerPendingUserInput is 46 and WorkStationJoinedDevicesAlert is 86. Inserting
 * or reordering members renumbers every member after the change, which matters wherever a key is
 * stored or compared as a number.
 */
namespace VELVEREN.Win32.Agent.Entity.TimerThread
{
    /// <summary>
    /// The enum is added to differentiate the event.
    /// </summary>
    public enum EventKey
    {
        /// <summary>
        /// Zero, so it is also the value of an EventKey that was never set.
        /// </summary>
        General,

        BitlockerSuspend,

        BitlockerSuspendDisable,

        BitlockerGracePeriodRecoveryKeyRemoval,

        ReassignmentSecondPhaseAlert,

        CreateAlertToast,

        SampleSchedule,

        Baseline,

        Lgpo,

        EnrollmentResilience,

        ClientAssessor,

        RebootNotification,

        EvaluateRebootNotification,

        ReapplyBaseline,

        MonitorTPMStatus,

        Workflow,

        HmacAutoRecovery,

        ProfileStatusMigration,

        WorkflowTrigger,

        Dsm,

        ExtendedDeviceInventory,

        InstallCbSensor,

        PostEventsToGateway,

        DsmMigrationSync,

        AppAlert,

        DownloadProgress,

        UserStatusMigrate,

        DSMEvent,

        WorkflowStatus,

        Updater,

        ConflictResolutionClearState,

        BitlockerRecoveryKeyRotation,

        InstallDeem,

        StartCbLauncher,

        IntelModulesExecution,

        DeviceReassignment,

        ScriptSample,

        PendingAgentSettingsMonitor,

        InstallSfd,

        InstallDem,

        OnboardingSampleReporting,

        DeviceEvent,

        TargetedUpdateAlert,

        DmCheckIn,

        SfdAgentSampleReporting,

        InstallDeemBackupCheck,

        BitlockerPendingUserInput,
        /// <summary>
        /// The members from here, numbered 47 upward, are sorted by ordinal name, and adding one in
        /// the middle shifts the numbers of all that follow.
        /// </summary>
        ActionChangeEvents,
        AlertTargetedUpdateSample,
        BROADCOM_CB_LAUNCHER,
        BitlockerPending,
        CbLauncherExecutaionRunOnceKey,
        DSMEventReporting,
        DSMInstalledAppsWatcher,
        DeemOnAgentUpdate,
        /// <summary>
        /// Default is 55, not zero; a key that was never set equals General instead.
        /// </summary>
        Default,
        /// <summary>
        /// DemInstall, 56, and InstallDem, 39, are separate members, not aliases, so they never
        /// compare equal.
        /// </summary>
        DemInstall,
        DeployAppLock,
        DesiredStateEventReporting,
        DeviceCompliance,
        DeviceEventLog,
        DirectSkuManagement,
        DsmClearCRState,
        DsmTaskScheduler,
        /// <summary>
        /// A separate member from EnrollmentResilience: 64 against 9.
        /// </summary>
        ENROLLMENT_RESILIENCE,
        EvaluateReboot,
        EventPublishingKey,
        Execute_Pending_Agent_Settings_Monitor,
        NDJRetry,
        OnboardingSampleReportingScheduleKey,
        ReassignmentEventJob,
        RemoveBitlockerProtector,
        ResumeBitlocker,
        SAMPLE,
        SFDVantageAppSampleCollection,
        ScheduledTriggerWorkflowTask,
        Scripts_Sample_Send,
        SendSurkPendingKeys,
        Sfd,
        SuspendBitlocker,
        TpmMonitor,
        UpdateDeemInstallation,
        UpdateLanvarenAgent,
        UserReassignmentToastEvent,
        UserStatusMigrationTask,
        WorkFlowSchedular,
        WorkStationJoinedDevicesAlert,
    }
}
