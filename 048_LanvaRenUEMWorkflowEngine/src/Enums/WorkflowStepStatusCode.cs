/*
 * Lists the statuses a workflow step can report, from success and engine-level failures to
 * application, script, profile, sensor and compliance outcomes. Each member from NO_ERROR through
 * BLOCKED_BY_COMPLIANCE_OVERRIDE carries a ResourceKey attribute naming a resource entry, and each
 * of those except NO_ERROR also carries a WorkflowStepStatusSource attribute naming the subsystem
 * it belongs to. Most attributed values are grouped in blocks of a thousand whose block index
 * equals the source's enum value, so 12007 / 1000 = 12, which is WorkflowStepStatusSource.Script.
 * The members after the compliance entry carry neither attribute and hold consecutive six-digit
 * values.
 */
using LanvaRen.UEM.WorkflowEngine.Attributes;

namespace LanvaRen.UEM.WorkflowEngine.Enums
{
    /// <summary>
    /// Status codes used for workflow steps.
    /// </summary>
    public enum WorkflowStepStatusCode
    {
        /// <summary>
        /// Zero is the default of any enum, so a status field that is never assigned reads as
        /// NO_ERROR; unlike every other attributed member, this one has no source attribute.
        /// </summary>
        [ResourceKey("")]
        NO_ERROR = 0,
        /// <summary>
        /// The only member attributed to the Unknown source; its value 1 falls below the first
        /// block, and 1 / 1000 = 0 matches WorkflowStepStatusSource.Unknown = 0.
        /// </summary>
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Unknown)]
        [ResourceKey("UnknownStatusCode")]
        UNKNOWN_ERROR = 1,
        /// <summary>
        /// StepExecutor block: codes 1001 to 1006 each give 1 when divided by 1000, the value of
        /// WorkflowStepStatusSource.StepExecutor.
        /// </summary>
        [WorkflowStepStatusSource(WorkflowStepStatusSource.StepExecutor)]
        [ResourceKey("FailedToGetNextStep")]
        FAILED_TO_GET_NEXT_STEP = 1001,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.StepExecutor)]
        [ResourceKey("StepFailedAtRuntime")]
        STEP_FAILED_AT_RUNTIME = 1002,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.StepExecutor)]
        [ResourceKey("StepFailedToExecute")]
        STEP_FAILED_TO_EXECUTE = 1003,
        /// <summary>
        /// Resource keys are separate strings, not built from member names: STEP_TIME_OUT uses the
        /// key StepTimedOut, so renaming a member leaves its key unchanged and renaming a key
        /// leaves the member unchanged.
        /// </summary>
        [WorkflowStepStatusSource(WorkflowStepStatusSource.StepExecutor)]
        [ResourceKey("StepTimedOut")]
        STEP_TIME_OUT = 1004,
        /// <summary>
        /// The two parallel-step codes continue the same StepExecutor block, which ends at 1006.
        /// </summary>
        [WorkflowStepStatusSource(WorkflowStepStatusSource.StepExecutor)]
        [ResourceKey("ParallelStepFailedAtRuntime")]
        PARALLEL_STEP_FAILED_AT_RUNTIME = 1005,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.StepExecutor)]
        [ResourceKey("ParallelStepBlocked")]
        PARALLEL_STEP_BLOCK = 1006,
        /// <summary>
        /// TimeWindow block 2 holds a single code, 2001.
        /// </summary>
        [WorkflowStepStatusSource(WorkflowStepStatusSource.TimeWindow)]
        [ResourceKey("WaitingForTheTimeWindow")]
        WAITING_FOR_TIME_WINDOW = 2001,
        /// <summary>
        /// Condition block 3 runs from 3001 to 3003; this choice-processing code is attributed to
        /// the Condition source along with the two condition codes after it.
        /// </summary>
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Condition)]
        [ResourceKey("ChoiceProcessorFailedWorkflowSchemaVersion1NotSupported")]
        CHOICE_PROCESS_FAILED_WORKFLOW_SCHEMA_VERSION_1_NOT_SUPPORTED = 3001,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Condition)]
        [ResourceKey("UserContextForConditionEvaluationAbsent")]
        USER_CONTEXT_FOR_CONDITION_EVALUATION_ABSENT = 3002,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Condition)]
        [ResourceKey("ConditionRuntimeFailure")]
        CONDITION_RUNTIME_FAILURE = 3003,
        /// <summary>
        /// ConflictResolution block 4 has two codes, 4001 and 4002, whose names and keys differ
        /// only in whether the source or the workflow resolved the version conflict.
        /// </summary>
        [WorkflowStepStatusSource(WorkflowStepStatusSource.ConflictResolution)]
        [ResourceKey("VersionConflictResolvedBySource")]
        VERSION_CONFLICT_RESOLVED_BY_SOURCE = 4001,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.ConflictResolution)]
        [ResourceKey("VersionConflictResolvedByWorkflow")]
        VERSION_CONFLICT_RESOLVED_BY_WORKFLOW = 4002,
        /// <summary>
        /// Scheduler block 5 holds a single code, 5001.
        /// </summary>
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Scheduler)]
        [ResourceKey("ScheduledWaitBeforeStep")]
        WAITING_BEFORE_STEP = 5001,
        /// <summary>
        /// Group block 6: 6001 and 6002 are the group-level counterparts, by their keys, of one
        /// step in the group being blocked or having failed.
        /// </summary>
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Group)]
        [ResourceKey("OneOfTheStepsInGroupIsBlocked")]
        STEP_IN_GROUP_BLOCKED = 6001,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Group)]
        [ResourceKey("OneOfTheStepsInGroupIsFailed")]
        STEP_IN_GROUP_FAILED = 6002,
        /// <summary>
        /// Application block 11 starts here: 11001 / 1000 = 11, the value of
        /// WorkflowStepStatusSource.Application; the five-digit codes in this block run up to
        /// 11033.
        /// </summary>
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("ApplicationUninitialized")]
        APP_UNINITIALIZED = 11001,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("ApplicationQueuedForInstall")]
        QUEUED_FOR_INSTALL = 11002,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("ApplicationDownloadInProgress")]
        DOWNLOAD_IN_PROGRESS = 11003,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("ApplicationInstallInProgress")]
        INSTALL_IN_PROGRESS = 11004,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("ApplicationInstalled")]
        INSTALLED = 11005,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("ApplicationMetadataFailed")]
        METADATA_FAILED = 11006,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("ApplicationInstallFailed")]
        INSTALL_FAILED = 11007,
        /// <summary>
        /// The key ApplicationInstallPendingDueToBA is spelled differently from the member name,
        /// which shows again that a key cannot be derived from its member.
        /// </summary>
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("ApplicationInstallPendingDueToBA")]
        INSTALL_PENDING_DUE_TO_B_A = 11008,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("ApplicationInstallBlocked")]
        INSTALL_BLOCKED = 11009,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("ApplicationMetadataBlocked")]
        METADATA_BLOCKED = 11010,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("SFDNotInstalled")]
        SFD_NOT_INSTALLED = 11011,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("NoApplicationToInstall")]
        NO_APPLICATIONS_TO_INSTALL = 11012,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("AppOverrideApiFailure")]
        APP_OVERRIDE_API_FAIL = 11013,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("ErrorFromSfd")]
        ERROR_FROM_SFD = 11014,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("ApplicationPendingDueToBlockingApp")]
        APP_PENDING_DUE_TO_BLOCKING_APP = 11015,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("UserContextAbsentForApp")]
        APP_USER_CONTEXT_ABSENT = 11016,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("UninstallErrorFromSfd")]
        UNINSTALL_ERROR_FROM_SFD = 11017,
        /// <summary>
        /// This member and the next two are attributed to Application but hold 110018 to 110020;
        /// 110018 / 1000 = 110, not 11, so their source can only be read from the attribute, not
        /// derived from the number.
        /// </summary>
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("ApplicationUnInstallationFailed")]
        APP_UNINSTALL_FAILED = 110018,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("ApplicationRemoveFailed")]
        APP_REMOVE_FAILED = 110019,
        /// <summary>
        /// The key here is ApplicationBlockFailed, while the member name covers both removing and
        /// blocking.
        /// </summary>
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("ApplicationBlockFailed")]
        APP_REMOVE_OR_BLOCK_FAILED = 110020,
        /// <summary>
        /// Five-digit numbering resumes at 11021, so no member holds 11018, 11019 or 11020.
        /// </summary>
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("DeviceEligibilityCheckFailed")]
        DEVICE_ELIGIBILITY_CHECK_FAILED = 11021,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("DependentAppValidationFailed")]
        DEPENDENT_APP_VALIDATION_FAILED = 11022,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("DownloadFailed")]
        DOWNLOAD_FAILED = 11023,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("ExecutionFailed")]
        EXECUTION_FAILED = 11024,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("FinalDetectionFailed")]
        FINAL_DETECTION_FAILED = 11025,
        /// <summary>
        /// FIRST_DETECTION through FINAL_DETECTION, 11026 to 11032, have keys without failure
        /// wording, so not every Application code reports an error.
        /// </summary>
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("FirstDetection")]
        FIRST_DETECTION = 11026,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("CheckReferenceCount")]
        CHECK_REFERENCE_COUNT = 11027,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("RequirementsEvaluation")]
        REQUIREMENTS_EVALUATION = 11028,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("SanitizeCache")]
        SANITIZE_CACHE = 11029,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("TransformCache")]
        TRANSFORM_CACHE = 11030,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("ExecDeployment")]
        EXEC_DEPLOYMENT = 11031,
        /// <summary>
        /// FINAL_DETECTION (11032) and FINAL_DETECTION_FAILED (11025) are distinct values with
        /// distinct keys.
        /// </summary>
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("FinalDetection")]
        FINAL_DETECTION = 11032,
        /// <summary>
        /// 11033 is the highest five-digit Application code.
        /// </summary>
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Application)]
        [ResourceKey("ApplicationInstallDeferred")]
        DEFERRED_INSTALL = 11033,
        /// <summary>
        /// Script block 12 runs from 12001 to 12017, for example SCRIPT_TIMED_OUT = 12007 and 12007
        /// / 1000 = 12; SCRIPT_EXECUTED shares the block with the script failure codes.
        /// </summary>
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Script)]
        [ResourceKey("ScriptExecuted")]
        SCRIPT_EXECUTED = 12001,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Script)]
        [ResourceKey("ScriptSyntaxError")]
        SYNTAX_ERROR = 12002,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Script)]
        [ResourceKey("ScriptTypeNotSupported")]
        SCRIPT_TYPE_NOT_SUPPORTED = 12003,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Script)]
        [ResourceKey("UnknownScriptError")]
        UNKNOWN_SCRIPT_ERROR = 12004,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Script)]
        [ResourceKey("ScriptNotAvailable")]
        SCRIPT_NOT_AVAILABLE = 12005,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Script)]
        [ResourceKey("InvalidCodeSignOnScript")]
        INVALID_CODE_SIGN = 12006,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Script)]
        [ResourceKey("ScriptTimedOut")]
        SCRIPT_TIMED_OUT = 12007,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Script)]
        [ResourceKey("ScriptNotAccessible")]
        SCRIPT_NOT_ACCESSIBLE = 12008,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Script)]
        [ResourceKey("PlatformTypeNotSupported")]
        PLATFORM_TYPE_NOT_SUPPORTED = 12009,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Script)]
        [ResourceKey("ScriptVariableError")]
        ERROR_WITH_SCRIPT_VARIABLE = 12010,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Script)]
        [ResourceKey("ScriptNonSuccessReturnCode")]
        SCRIPT_NON_SUCESS_RETURN_CODE = 12011,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Script)]
        [ResourceKey("PowershellExecutorError")]
        POWERSHELL_EXECUTOR_ERROR = 12012,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Script)]
        [ResourceKey("ScriptNotValidBase64")]
        SCRIPT_NOT_VALID_BASE_64 = 12013,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Script)]
        [ResourceKey("ScriptDownloadError")]
        SCRIPT_DOWNLOAD_ERROR = 12014,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Script)]
        [ResourceKey("ScriptUserContextAbsent")]
        SCRIPT_USER_CONTEXT_ABSENT = 12015,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Script)]
        [ResourceKey("AdminContextScriptFailed")]
        ADMIN_CONTEXT_SCRIPT_FAILED = 12016,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Script)]
        [ResourceKey("UiInteractiveScripNotAllowed")]
        UI_INTERACTIVE_SCRIPT_NOT_ALLOWED = 12017,
        /// <summary>
        /// Profile block 13 runs from 13001 to 13010; the first four keys share the
        /// ProfileInstallStatus prefix, while later ones such as NotRemoved for
        /// PROFILE_REMOVE_FAILED follow no fixed pattern.
        /// </summary>
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Profile)]
        [ResourceKey("ProfileInstallStatusUninitialized")]
        PROFILE_INSTALL_STATUS_UNINITIALIZED = 13001,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Profile)]
        [ResourceKey("ProfileInstallStatusProfileActivated")]
        PROFILE_INSTALL_STATUS_PROFILE_ACTIVATED = 13002,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Profile)]
        [ResourceKey("ProfileInstallStatusProfileActivationFailed")]
        PROFILE_INSTALL_STATUS_PROFILE_ACTIVATION_FAILED = 13003,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Profile)]
        [ResourceKey("ProfileInstallStatusProfileActivationBlocked")]
        PROFILE_INSTALL_STATUS_PROFILE_ACTIVATION_BLOCKED = 13004,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Profile)]
        [ResourceKey("ProfileBlockedByComplaince")]
        PROFILE_BLOCKED_BY_COMPLAINCE = 13005,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Profile)]
        [ResourceKey("ProfilePayloadFetchFailed")]
        PROFILE_FAILED_TO_GET_PAYLOAD = 13006,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Profile)]
        [ResourceKey("UserContextAbsentForProfile")]
        PROFILE_USER_CONTEXT_ABSENT = 13007,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Profile)]
        [ResourceKey("ProfileDeActivationFailed")]
        PROFILE_DEACTIVATION_FAILED = 13008,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Profile)]
        [ResourceKey("NotRemoved")]
        PROFILE_REMOVE_FAILED = 13009,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Profile)]
        [ResourceKey("ProfileNativeClientNotEnrolled")]
        PROFILE_NATIVE_CLIENT_NOT_ENROLLED = 13010,
        /// <summary>
        /// Sensor block 14 runs from 14001 to 14012; this member's key, ScriptPathNotReachable,
        /// lacks the Sensor prefix that most keys in the block use.
        /// </summary>
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Sensor)]
        [ResourceKey("ScriptPathNotReachable")]
        SENSOR_SCRIPT_PATH_NOT_REACHABLE = 14001,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Sensor)]
        [ResourceKey("SensorTypeNotSupportedForMac")]
        SENSOR_SCRIPT_TYPE_NOT_SUPPORTED_FOR_MAC = 14002,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Sensor)]
        [ResourceKey("SensorInvalidCodeSignatureFound")]
        SENSOR_INVALID_CODE_SIGN = 14003,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Sensor)]
        [ResourceKey("SensorScriptTimeout")]
        SENSOR_SCRIPT_TIMEOUT = 14004,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Sensor)]
        [ResourceKey("SensorScriptTerminatedOnExit")]
        SENSOR_SCRIPT_TERMINATED_ON_EXIT = 14005,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Sensor)]
        [ResourceKey("PythonBundleMissing")]
        SENSOR_PYTHON_BUNDLE_MISSING = 14006,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Sensor)]
        [ResourceKey("SensorTerminatedOnUncaughtSignal")]
        SENSOR_TERMINATED_ON_UNCAUGHT_SIGNAL = 14007,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Sensor)]
        [ResourceKey("SensorExecutableNotFound")]
        SENSOR_EXECUTABLE_NOT_FOUND = 14008,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Sensor)]
        [ResourceKey("SensorScriptCorrupted")]
        SENSOR_MAC_SCRIPT_CORRUPTED = 14009,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Sensor)]
        [ResourceKey("SensorExecutionError")]
        SENSOR_EXECUTION_ERROR = 14010,
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Sensor)]
        [ResourceKey("SensorEmptyResult")]
        SENSOR_EMPTY_RESULT = 14011,
        /// <summary>
        /// There is one user-context-absent code per source: 3002, 11016, 12015, 13007 and 14012,
        /// so a check that covers all of them must list each value.
        /// </summary>
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Sensor)]
        [ResourceKey("SensorUserContextAbsent")]
        SENSOR_USER_CONTEXT_ABSENT = 14012,
        /// <summary>
        /// Compliance block 15 holds only 15001, the last attributed member and the highest
        /// five-digit value in the enum.
        /// </summary>
        [WorkflowStepStatusSource(WorkflowStepStatusSource.Compliance)]
        [ResourceKey("BlockedByComplianceOverride")]
        BLOCKED_BY_COMPLIANCE_OVERRIDE = 15001,

        // Named by the Win32 agent's workflow step executors; numbered after the highest value.
        APP_INSTALLATION_NO_CHANGE_OR_MSI_FAILURE = 110021,
        /// <summary>
        /// Like the member above it, this one has no ResourceKey or WorkflowStepStatusSource
        /// attribute, so nothing can be read from those attributes for the members from 110021 on;
        /// their names mix naming styles, and Enum.Parse matches them exactly as spelled.
        /// </summary>
        APP_INSTALLATION_PENDING_FOR_SERVICE_TO_UI_HANDOVER = 110022,
        AgentStepExecutionFailed = 110023,
        Another_instance_running = 110024,
        AppInstallOfflineFileCopyFailed = 110025,
        AppInstallOfflineForceShutdownFailed = 110026,
        AppInstallOfflineIdleCheckFailed = 110027,
        AppInstallOfflinePowerCheckFailed = 110028,
        AppInstallOfflineProxyUpdateFailed = 110029,
        App_Dependency_Installation_Failed = 110030,
        App_Hash_Validation_Failed = 110031,
        App_execution_timeout = 110032,
        App_execution_unhandled_exception = 110033,
        BlockedProfileUuid = 110034,
        Command_Execution_Failed = 110035,
        Command_Input_Failed = 110036,
        Command_Process_Creation_Failed = 110037,
        Command_shell_execution_failed = 110038,
        Copy_To_Cache_Failed = 110039,
        Create_Process_Failed = 110040,
        /// <summary>
        /// This is a separate value from DEFERRED_INSTALL (11033), so a test for deferral has to
        /// name both.
        /// </summary>
        DEFERRED_WORKFLOW_STEP_REQUEST_DISPATCHED_TO_DEVICE = 110041,
        File_Manifest_File_Path_Not_Found_Failed = 110042,
        File_Manifest_Missing_File_Failed = 110043,
        File_manifest_decryption_failed = 110044,
        GPO_Profile_Installation_Device_Reboot_Required = 110045,
        GPO_Profile_Installation_Failed = 110046,
        GeneralFailure = 110047,
        /// <summary>
        /// IN_PROGRESS_EXEC_FOR_QUERY and Scheduled (110066) are not failures, so the six-digit
        /// range holds more than error codes.
        /// </summary>
        IN_PROGRESS_EXEC_FOR_QUERY = 110048,
        InstallerCmdDefinedFailure = 110049,
        Insufficient_Disk_Space = 110050,
        Invalid_File_Manifest_Failed = 110051,
        Invalid_Script_Output_File_Format = 110052,
        MDM_Enrollment_Failed = 110053,
        MDM_Profile_Installation_Failed = 110054,
        /// <summary>
        /// NonCompliant and NonCompliantOnBackupAgent are unattributed values apart from
        /// BLOCKED_BY_COMPLIANCE_OVERRIDE (15001), which is the only member attributed to the
        /// Compliance source.
        /// </summary>
        NonCompliant = 110055,
        NonCompliantOnBackupAgent = 110056,
        PROFILE_NATIVE_ACTON_EXECUTION_FAILED = 110057,
        PROFILE_STEP_VALIDATION_FAILED = 110058,
        /// <summary>
        /// PROFILE_STEP_VALIDATION_SUCCEEDED (110059) and its failed counterpart (110058) are
        /// adjacent, and no attribute links them to the Profile source the way the 13000 block is
        /// linked.
        /// </summary>
        PROFILE_STEP_VALIDATION_SUCCEEDED = 110059,
        PowerShell_File_Post_Execution_Failed = 110060,
        PowerShell_File_Signature_Missing = 110061,
        PowerShell_File_is_not_in_proper_format = 110062,
        Powershell_file_signature_verification_failed = 110063,
        ProfileCallBackFailed = 110064,
        ResourceOverridden = 110065,
        Scheduled = 110066,
        ScriptLet_Profile_Installation_Failed = 110067,
        Script_File_Signature_check_Failed = 110068,
        Script_Workflow_Map_Save_Failed = 110069,
        Script_block_execution_context_failure = 110070,
        Script_block_execution_failed = 110071,
        /// <summary>
        /// This member shares its name with System.UnauthorizedAccessException but is only an
        /// integer status value of this enum.
        /// </summary>
        UnauthorizedAccessException = 110072,
        Update_Parameter_In_Temp_file_failed = 110073,
        Variable_from_powershell_file_to_process_not_defined = 110074,
        Verify_output_path_for_redirection_failed = 110075,
        /// <summary>
        /// 110076 is the highest value in the enum; a member added after it without an explicit
        /// number would get 110077, one more than the member before it.
        /// </summary>
        Wifi_Profile_Installation_Failed = 110076,
    }
}
