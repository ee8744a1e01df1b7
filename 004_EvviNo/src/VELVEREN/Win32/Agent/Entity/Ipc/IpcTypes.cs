namespace VELVEREN.Win32.Agent.Entity.Ipc
{
    /// <summary>
    ///     All the IPC between the service and agent are defined as types.
    /// </summary>
    public enum IpcTypes
    {
        /// <summary>
        /// -1 keeps None out of the default value 0, which is InstallProfile.
        /// </summary>
        None = -1, //Invalid Operation
        /// <summary>
        /// These numbers are the values sent between service and agent, so never renumber or insert
        /// a member. Explicit values leave gaps, for example 5, 10, 18 and 19.
        /// </summary>
        InstallProfile = 0, // Operations On Profile
        UninstallProfile,
        LaunchProcess, // Token Launcher
        SystemTrayOperation,
        UserOperation, //User Level Operation
        CurrentUserRegistry = 6, // Registry for user logged in
        LaunchProcessAndMonitorOutput, // Run the process with in the context of admin or logged in user and monitor the output.
        SystemTask, // Run the system task with SYSTEM context
        ProvisionJobFileExecution, // To verify if PreRun and PostRun scripts are run in expected context for provisioning.
        ProxyHelper = 11, //get proxy settings based on context sent
        ShutDownIpc, // IPC to perform shutdown operation in different sessions
        FeatureFlag, // IPC to fetch feature flag from SystemSettings
        CheckContext, // This IPC is used to check if the agent process is running in admin or system contexts.
        CreateToast, // Register IPC to be able to create Toast from agent to service
        ManualPromptForDeviceReassignment, // To Prompt End User to complete the Device Assignment.
        ClearReassignmentNotification, // To Clear the toast notification triggered for Device Reassignment
        /// <summary>
        /// The explicit value resets numbering: UserData is 21 and PowershellExecution is 22.
        /// </summary>
        ReassignmentNotification = 20, // Notification for Reassignment
        UserData, // Data to fetch the enrollment user name registry value in user context
        PowershellExecution, // Executes a PowerShell script or module function from SYSTEM context for administrative tasks that require elevated privileges.
        /// <summary>
        /// This leaves 23 to 25 unused; ManageAppRebootData is 27.
        /// </summary>
        RebootNotificationResponse = 26, // Response returned from agent to service for reboot notification
        ManageAppRebootData, // To get/set reboot data from Registry for specified app
        ValidateCurrentUserForAAD = 30, // To validate the current user for AAD
        /// <summary>
        /// Numbering runs on implicitly from here, so LockDevice ends up 56.
        /// </summary>
        HubPushCommunicationSettings = 32, // Hub PushCommunication settings request and reply
        HubUiActions, // Uses Hub UI to execute actions
        TriggerReassignment, // Trigger Reassignment
        TelemetryCredentials, // To Fetch Telemetry credential from Backend
        MonitorTPMStatus, // Monitor TPM status of the target devices
        GetInetProxyFromRegistry, // To fetch Internet proxy from Registry
        HubLogCollection, // To Collect Hub logs locally
        EnrollmentRetry, //Ipc call for starting HubUi
        PipeNameRequest, // Ipc For launching pipe service
        SyncGoogleEvResourceIds, // Ipc To Sync Google EV ResourceIds
        CurrentUserAppList, // To Fetch Entitled AppList from  Agent
        EnrollmentModeFetch, // To Set Enrollment Mode Based On OEM IPC (Retail to  Managed or Managed to Retail)
        HubClientSettingsRequest, // Ipc request for Client Settings
        SyncWorkflows, // Ipc To Trigger Sync Workflows
        CurrentUserAppxPackagesList, // Checks currently installed appx on device
        TriggerAgentSettingsChanged, // Ipc To Trigger agent settings changed
        HubClientSettingsResponse, // Ipc response for Client Settings
        RemoveWs1StoreApp, // Removes EvviNo (Web Applications) application
        AddWorkflowTrigger, // This ipc is used to add hub logon or hub logoff workflow to registry
        RemoveWorkflowTrigger, // This ipc is used to remove hub logon or hub logoff workflow to registry
        DsmSync, // Ipc for DSM Sync
        DsmMigrationSync, // Ipc for DSM Migration Sync
        QueryAssistParams, // Ipc to fetch localurl param for assisting
        DmSync, // Ipc for DM Sync
        LockDevice, // Locks the device
        /// <summary>
        /// This leaves 57 and 58 unused; BaselineSync becomes 67.
        /// </summary>
        FetchUserOperation = 59, // IPC to fetch ConfigurableSettings from user context.  
        HandleReassignmentComplete, // To handle reassignment completion scenario.
        UserCheckoutOnHubLaunch, // To checkout AAD User when the Hub is launching either from Shortcut file or command line.
        HubUiInstallWithAdminContext, // Starts Hub UI installation from Agent Tray with Admin Context
        HubLogPush, // Hub Log Push
        CurrentUserAppxPackagesInUserContext, // Ipc to detect Entitled Appx Pkgs State from User Ctxt.
        SensorSync, // Ipc to Sensor Sync
        StepUpEnrollment, //Ipc to trigger StepUpEnrollment Status Report
        BaselineSync, //Ipc For Syncing content to pipeserver by DSM for baseline
        ServiceCommandReceivedV2 = 68,
        HubUiInstallOperation = 69,
        UpdateAgentSettings = 70,
        SyncOnUserReassignment = 71,
        UserSignIn = 72,
        Log_Request = 73,
        StopService = 74,
        TaskCreation = 75,
        CallDcf = 76,
        CbLauncherCheckIn = 77,
        TriggerManifestSync = 78,
        RemoteOperations = 79,
        Stop = 80,
        SyncDeviceSensorProfiles = 81,
        BitlockerToGoStartupPinTransfer = 82,
        // Names the callers use for the members above.
        ProcessLaunch = LaunchProcess,
        StartProcess = LaunchProcess,
        TrayNotification = SystemTrayOperation,
        HandleApplication = UserOperation,
        CustomObject = UserOperation,
        CUSTOM_OBJECT = UserOperation,
        RegistryRead = CurrentUserRegistry,
        RegistryOperation = CurrentUserRegistry,
        ProcessLaunchCapturingOutput = LaunchProcessAndMonitorOutput,
        AgentUI = LaunchProcessAndMonitorOutput,
        IpcFromClientSide = LaunchProcessAndMonitorOutput,
        ProvisionJobFilesExecution = ProvisionJobFileExecution,
        FileExecution = ProvisionJobFileExecution,
        ProxyInformation = ProxyHelper,
        ProxyConfiguration = GetInetProxyFromRegistry,
        StopUserProcessTrigger = ShutDownIpc,
        ShutdownWindowIPC = ShutDownIpc,
        GetFeatureScopeStatus = FeatureFlag,
        CurrentContext = CheckContext,
        Toast = CreateToast,
        SetUsernameInNotification = CreateToast,
        DisplayToast = CreateToast,
        ShowToast = CreateToast,
        Notification = CreateToast,
        ToastNotification = CreateToast,
        DoNotBlockIpcThread = CreateToast,
        AppExecAlertDeferral = CreateToast,
        SHOW_NOTIFICATION = CreateToast,
        FORCE_TOAST_RESTART = CreateToast,
        CreateIntegrationUserLoginToast = CreateToast,
        NotificationClear = ClearReassignmentNotification,
        LocalIpc = ClearReassignmentNotification,
        UserReassignment = ReassignmentNotification,
        RunPowershellOperation = PowershellExecution,
        ExecutePowerShellAsUser = PowershellExecution,
        HandleRebootNotificationResponse = RebootNotificationResponse,
        ExecuteRebootNotification = RebootNotificationResponse,
        SystemReboot = ManageAppRebootData,
        ValidateUser = ValidateCurrentUserForAAD,
        ValidateAADUser = ValidateCurrentUserForAAD,
        UpdateHubCommunicationSetting = HubPushCommunicationSettings,
        RequestHubCommunication = HubPushCommunicationSettings,
        HubUiOperation = HubUiActions,
        PushHubUiCommunication = HubUiActions,
        Reassignment = TriggerReassignment,
        AddToReassignmentAttemptStatistics = TriggerReassignment,
        StopDisabledServices = MonitorTPMStatus,
        TpmMonitor = MonitorTPMStatus,
        GetInetProxy = GetInetProxyFromRegistry,
        GenerateLogs = HubLogCollection,
        RetryFreshEnrollment = EnrollmentRetry,
        RetryEnrollment = EnrollmentRetry,
        IpcTypesLaunchIntelligentHubUi = EnrollmentRetry,
        ProcessPipeName = PipeNameRequest,
        RequestProcessChildIpc = PipeNameRequest,
        RequestTaskSchedulerDetails = PipeNameRequest,
        GetCurrentuserApplist = CurrentUserAppList,
        GetInstalledApplicationsForUser = CurrentUserAppList,
        FetchEnrollmentMode = EnrollmentModeFetch,
        UserIdToSessionId = HubClientSettingsResponse,
        UseParentProcessId = HubClientSettingsResponse,
        SyncWorkflowsCommand = SyncWorkflows,
        GetCurrentUserAppxPackages = CurrentUserAppxPackagesList,
        AgentSettingsChanged = TriggerAgentSettingsChanged,
        AgentSettingsSnapShot = TriggerAgentSettingsChanged,
        AgentSettingChanged = TriggerAgentSettingsChanged,
        WS1StoreAppRemoval = RemoveWs1StoreApp,
        RemoveWS1StoreApp = RemoveWs1StoreApp,
        AddWorkflowSchedules = AddWorkflowTrigger,
        SubscribeTriggerEvents = AddWorkflowTrigger,
        RemoveWorkflowSchedules = RemoveWorkflowTrigger,
        UnSubscribeTriggerEvents = RemoveWorkflowTrigger,
        SyncEntitlementsOrWorkflows = DsmSync,
        SendingSyncCommandRequestToAgent = DsmSync,
        TriggerDsm = DsmSync,
        TriggerDsmSync = DsmMigrationSync,
        SubscribeToAssistTask = QueryAssistParams,
        StartDataMigration = DmSync,
        TriggerDeviceSyncStarted = DmSync,
        RequestForForceCheckIn = DmSync,
        RequestForceCheckInTrigger = DmSync,
        ConsoleLockSetAndMute = LockDevice,
        FetchUserInfo = FetchUserOperation,
        BackendService = FetchUserOperation,
        SystemContext = FetchUserOperation,
        PublishedApi = FetchUserOperation,
        TrayAgent = FetchUserOperation,
        UpnDetails = FetchUserOperation,
        InitiateBusinessProcess = HandleReassignmentComplete,
        AndroidManagement = HandleReassignmentComplete,
        StartReassignmentAttempts = UserCheckoutOnHubLaunch,
        InstallHubWithAdminPrivilege = HubUiInstallWithAdminContext,
        InstallHubUi = HubUiInstallWithAdminContext,
        PushLogNotification = HubLogPush,
        All = HubLogPush,
        GetCurrentUserAppxPackagesInUserContext = CurrentUserAppxPackagesInUserContext,
        AppxPackagesQuery = CurrentUserAppxPackagesInUserContext,
        SyncSensors = SensorSync,
        TriggerSensorSync = SensorSync,
        DelegateBaselineToSystemProcess = BaselineSync,
        BaselineSyncRepeat = BaselineSync,
        ContinueOnError = BaselineSync,
        // Combined with | with the type it goes with; 0 leaves that type as it is.
        IpcTypesRequestResponse = 0,
        BitlockerSubscribe = ServiceCommandReceivedV2,
        BitlockerRecoveryRemoval = ServiceCommandReceivedV2,
        BitlockerEnforce = ServiceCommandReceivedV2,
        BitLockerKeyProtector = ServiceCommandReceivedV2,
        IpcTypesExecuteCommand = ServiceCommandReceivedV2,
        IpcTypesSystem = HubUiInstallOperation,
        SaveAgentSettings = UpdateAgentSettings,
        QueryLastStatus = Log_Request,
        LocalSystemRequest = StopService,
        StartUserSwitch = UserSignIn,
        SystemCommunication = ServiceCommandReceivedV2,
        UI = LaunchProcess,
    }
}
