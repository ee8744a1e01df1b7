namespace VELVEREN.Win32.Agent.Entity.TimerThread
{
    /// <summary>
    /// The enum is added to differentiate the event.
    /// </summary>
    public enum EventKey
    {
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

        BitlockerPendingUserInput
    }
}
