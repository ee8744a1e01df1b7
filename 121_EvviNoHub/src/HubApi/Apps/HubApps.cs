#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Enums
namespace EvviNo.Hub.HubApi.Apps {

  /// <summary>
  /// None sits at 0, and protobuf gives every unset enum field its zero value, so None is what an
  /// unset field reads as. The other numbers are wire values, so changing any of them would misread
  /// data written with the old numbering.
  /// </summary>
  public enum OperationType {
    [pbr::OriginalName("OPERATION_TYPE_NONE")] None = 0,
    [pbr::OriginalName("OPERATION_TYPE_INSTALL")] Install = 1,
    [pbr::OriginalName("OPERATION_TYPE_UNINSTALL")] Uninstall = 2,
    [pbr::OriginalName("OPERATION_TYPE_DETECT")] Detect = 3,
  }

  /// <summary>
  /// None at 0 lets an unset state be told apart from an explicit Unstarted at 1.
  /// </summary>
  public enum OperationStateType {
    [pbr::OriginalName("OPERATION_STATE_TYPE_NONE")] None = 0,
    [pbr::OriginalName("OPERATION_STATE_TYPE_UNSTARTED")] Unstarted = 1,
    [pbr::OriginalName("OPERATION_STATE_TYPE_SUSPENDED")] Suspended = 2,
    [pbr::OriginalName("OPERATION_STATE_TYPE_RUNNING")] Running = 3,
    [pbr::OriginalName("OPERATION_STATE_TYPE_ABORTED")] Aborted = 4,
    [pbr::OriginalName("OPERATION_STATE_TYPE_COMPLETED")] Completed = 5,
  }

  /// <summary>
  /// Suspended is 4, after Succeeded at 3, so these numbers do not rank states by progress; compare
  /// for equality rather than by magnitude.
  /// </summary>
  public enum DeploymentStateType {
    [pbr::OriginalName("DEPLOYMENT_STATE_TYPE_NONE")] None = 0,
    [pbr::OriginalName("DEPLOYMENT_STATE_TYPE_QUEUED")] Queued = 1,
    [pbr::OriginalName("DEPLOYMENT_STATE_TYPE_FAILED")] Failed = 2,
    [pbr::OriginalName("DEPLOYMENT_STATE_TYPE_SUCCEEDED")] Succeeded = 3,
    [pbr::OriginalName("DEPLOYMENT_STATE_TYPE_SUSPENDED")] Suspended = 4,
  }

  /// <summary>
  /// Numeric order is not stage order: InstallScheduled is 13 and DownloadScheduled is 14, both
  /// above Installed at 7. A check such as stage &gt;= Installed would therefore wrongly count a
  /// scheduled download as past installation.
  /// </summary>
  public enum DeploymentStage {
    [pbr::OriginalName("DEPLOYMENT_STAGE_NONE")] None = 0,
    [pbr::OriginalName("DEPLOYMENT_STAGE_QUEUED")] Queued = 1,
    [pbr::OriginalName("DEPLOYMENT_STAGE_DOWNLOADING")] Downloading = 2,
    [pbr::OriginalName("DEPLOYMENT_STAGE_DOWNLOAD_FAILED")] DownloadFailed = 3,
    [pbr::OriginalName("DEPLOYMENT_STAGE_DOWNLOADED")] Downloaded = 4,
    [pbr::OriginalName("DEPLOYMENT_STAGE_INSTALLING")] Installing = 5,
    [pbr::OriginalName("DEPLOYMENT_STAGE_INSTALL_FAILED")] InstallFailed = 6,
    [pbr::OriginalName("DEPLOYMENT_STAGE_INSTALLED")] Installed = 7,
    [pbr::OriginalName("DEPLOYMENT_STAGE_UNINSTALLING")] Uninstalling = 8,
    [pbr::OriginalName("DEPLOYMENT_STAGE_UNINSTALL_FAILED")] UninstallFailed = 9,
    [pbr::OriginalName("DEPLOYMENT_STAGE_UNINSTALLED")] Uninstalled = 10,
    [pbr::OriginalName("DEPLOYMENT_STAGE_DEFERRED")] Deferred = 11,
    [pbr::OriginalName("DEPLOYMENT_STAGE_PENDING_REBOOT")] PendingReboot = 12,
    [pbr::OriginalName("DEPLOYMENT_STAGE_INSTALL_SCHEDULED")] InstallScheduled = 13,
    [pbr::OriginalName("DEPLOYMENT_STAGE_DOWNLOAD_SCHEDULED")] DownloadScheduled = 14,
  }

  /// <summary>
  /// Unknown at 0 is also the value of an unset field. P2PBc is the C# casing of
  /// SOURCE_TYPE_P2P_BC; JSON output carries the attribute name, not the identifier.
  /// </summary>
  public enum SourceType {
    [pbr::OriginalName("SOURCE_TYPE_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("SOURCE_TYPE_P2P_BC")] P2PBc = 1,
    [pbr::OriginalName("SOURCE_TYPE_CDN")] Cdn = 2,
    [pbr::OriginalName("SOURCE_TYPE_AW")] Aw = 3,
    [pbr::OriginalName("SOURCE_TYPE_P2P")] P2P = 4,
    [pbr::OriginalName("SOURCE_TYPE_RS")] Rs = 5,
  }

  /// <summary>
  /// The only member sits at 0, so an unset reason and an explicit DownloadUrlExpired read the same
  /// and cannot be told apart.
  /// </summary>
  public enum RefreshAppDetailsReason {
    [pbr::OriginalName("REFRESH_APP_DETAILS_REASON_DOWNLOAD_URL_EXPIRED")] DownloadUrlExpired = 0,
  }

  /// <summary>
  /// Here 0 is App rather than a None sentinel, so a message that never sets this field is read as
  /// referring to an app.
  /// </summary>
  public enum RefreshDetailsResourceType {
    [pbr::OriginalName("REFRESH_DETAILS_RESOURCE_TYPE_APP")] App = 0,
    [pbr::OriginalName("REFRESH_DETAILS_RESOURCE_TYPE_TARGETED_SYSTEM_UPDATE")] TargetedSystemUpdate = 1,
  }

  /// <summary>
  /// NotStarted is 0, so an unset field reads as not started rather than as DeploymentAborted.
  /// </summary>
  public enum OperationQueuedState {
    [pbr::OriginalName("OPERATION_QUEUED_STATE_NOT_STARTED")] NotStarted = 0,
    [pbr::OriginalName("OPERATION_QUEUED_STATE_DEPLOYMENT_ABORTED")] DeploymentAborted = 1,
  }

  /// <summary>
  /// Started, Failed and Succeeded at 0, 1 and 2 recur in the reference counting, requirements
  /// evaluation, sanitize cache, transform cache and final detection enums. Because Started is 0,
  /// an unset field of any of these reads as Started.
  /// </summary>
  public enum FirstDetectionState {
    [pbr::OriginalName("FIRST_DETECTION_STATE_STARTED")] Started = 0,
    [pbr::OriginalName("FIRST_DETECTION_STATE_FAILED")] Failed = 1,
    [pbr::OriginalName("FIRST_DETECTION_STATE_SUCCEEDED")] Succeeded = 2,
  }

  public enum ReferenceCountingState {
    [pbr::OriginalName("REFERENCE_COUNTING_STATE_STARTED")] Started = 0,
    [pbr::OriginalName("REFERENCE_COUNTING_STATE_FAILED")] Failed = 1,
    [pbr::OriginalName("REFERENCE_COUNTING_STATE_SUCCEEDED")] Succeeded = 2,
  }

  public enum RequirementsEvaluationState {
    [pbr::OriginalName("REQUIREMENTS_EVALUATION_STATE_STARTED")] Started = 0,
    [pbr::OriginalName("REQUIREMENTS_EVALUATION_STATE_FAILED")] Failed = 1,
    [pbr::OriginalName("REQUIREMENTS_EVALUATION_STATE_SUCCEEDED")] Succeeded = 2,
  }

  /// <summary>
  /// Adds PendingRetry at 3 to the shared Started, Failed and Succeeded values, which none of the
  /// three-member step enums have.
  /// </summary>
  public enum DependenciesState {
    [pbr::OriginalName("DEPENDENCIES_STATE_STARTED")] Started = 0,
    [pbr::OriginalName("DEPENDENCIES_STATE_FAILED")] Failed = 1,
    [pbr::OriginalName("DEPENDENCIES_STATE_SUCCEEDED")] Succeeded = 2,
    [pbr::OriginalName("DEPENDENCIES_STATE_PENDING_RETRY")] PendingRetry = 3,
  }

  public enum SanitizeCacheState {
    [pbr::OriginalName("SANITIZE_CACHE_STATE_STARTED")] Started = 0,
    [pbr::OriginalName("SANITIZE_CACHE_STATE_FAILED")] Failed = 1,
    [pbr::OriginalName("SANITIZE_CACHE_STATE_SUCCEEDED")] Succeeded = 2,
  }

  /// <summary>
  /// Unlike the other step enums, 0 here is Downloading, not Started. Casting Started from another
  /// step enum therefore yields Downloading, and an unset field reads as a download in progress.
  /// </summary>
  public enum DownloadState {
    [pbr::OriginalName("DOWNLOAD_STATE_DOWNLOADING")] Downloading = 0,
    [pbr::OriginalName("DOWNLOAD_STATE_FAILED")] Failed = 1,
    [pbr::OriginalName("DOWNLOAD_STATE_SUCCEEDED")] Succeeded = 2,
    [pbr::OriginalName("DOWNLOAD_STATE_PENDING_RETRY")] PendingRetry = 3,
    [pbr::OriginalName("DOWNLOAD_STATE_PENDING_NETWORK")] PendingNetwork = 4,
    [pbr::OriginalName("DOWNLOAD_STATE_SCHEDULED")] Scheduled = 5,
  }

  public enum TransformCacheState {
    [pbr::OriginalName("TRANSFORM_CACHE_STATE_STARTED")] Started = 0,
    [pbr::OriginalName("TRANSFORM_CACHE_STATE_FAILED")] Failed = 1,
    [pbr::OriginalName("TRANSFORM_CACHE_STATE_SUCCEEDED")] Succeeded = 2,
  }

  /// <summary>
  /// Shares 0 to 3 with DependenciesState (Started, Failed, Succeeded, PendingRetry) and adds
  /// waiting and deferral states from 4 to 8.
  /// </summary>
  public enum DeploymentExecutionState {
    [pbr::OriginalName("DEPLOYMENT_EXECUTION_STATE_STARTED")] Started = 0,
    [pbr::OriginalName("DEPLOYMENT_EXECUTION_STATE_FAILED")] Failed = 1,
    [pbr::OriginalName("DEPLOYMENT_EXECUTION_STATE_SUCCEEDED")] Succeeded = 2,
    [pbr::OriginalName("DEPLOYMENT_EXECUTION_STATE_PENDING_RETRY")] PendingRetry = 3,
    [pbr::OriginalName("DEPLOYMENT_EXECUTION_STATE_PENDING_USER_SESSION")] PendingUserSession = 4,
    [pbr::OriginalName("DEPLOYMENT_EXECUTION_STATE_PENDING_REBOOT")] PendingReboot = 5,
    [pbr::OriginalName("DEPLOYMENT_EXECUTION_STATE_DEPLOYMENT_DEFERRED")] DeploymentDeferred = 6,
    [pbr::OriginalName("DEPLOYMENT_EXECUTION_STATE_QUERY_EXEC_DEFERRAL")] QueryExecDeferral = 7,
    [pbr::OriginalName("DEPLOYMENT_EXECUTION_STATE_INSTALL_SCHEDULED")] InstallScheduled = 8,
  }

  public enum FinalDetectionState {
    [pbr::OriginalName("FINAL_DETECTION_STATE_STARTED")] Started = 0,
    [pbr::OriginalName("FINAL_DETECTION_STATE_FAILED")] Failed = 1,
    [pbr::OriginalName("FINAL_DETECTION_STATE_SUCCEEDED")] Succeeded = 2,
  }

  /// <summary>
  /// Ignore is 0, so an unset field reads as Ignore rather than as any of the Install, Defer or
  /// Cancel choices.
  /// </summary>
  public enum QueryExecDeferralState {
    [pbr::OriginalName("QUERY_EXEC_DEFERRAL_STATE_IGNORE")] Ignore = 0,
    [pbr::OriginalName("QUERY_EXEC_DEFERRAL_STATE_INSTALL")] Install = 1,
    [pbr::OriginalName("QUERY_EXEC_DEFERRAL_STATE_DEFER")] Defer = 2,
    [pbr::OriginalName("QUERY_EXEC_DEFERRAL_STATE_CANCEL")] Cancel = 3,
  }

  /// <summary>
  /// None at 0 marks an unset value, while Begin through End take 1 to 4.
  /// </summary>
  public enum ExExecutionState {
    [pbr::OriginalName("EX_EXECUTION_STATE_NONE")] None = 0,
    [pbr::OriginalName("EX_EXECUTION_STATE_BEGIN")] Begin = 1,
    [pbr::OriginalName("EX_EXECUTION_STATE_TRANSITION")] Transition = 2,
    [pbr::OriginalName("EX_EXECUTION_STATE_FINAL_TRANSITION")] FinalTransition = 3,
    [pbr::OriginalName("EX_EXECUTION_STATE_END")] End = 4,
  }

  /// <summary>
  /// Codes are grouped by step, with each general code followed by its specific ones; for example,
  /// Eligibility is 5, then EligibilityRam, Battery, Disk and Contingency take 6 to 9.
  /// ExecInstallScheduled at 28 and DownloadScheduled at 29 fall outside their groups, so a range
  /// test of 16 to 24 for exec reasons would miss 28.
  /// </summary>
  public enum ExReasonCode {
    [pbr::OriginalName("EX_REASON_CODE_NONE")] None = 0,
    [pbr::OriginalName("EX_REASON_CODE_FIRST_DETECTION")] FirstDetection = 1,
    [pbr::OriginalName("EX_REASON_CODE_FIRST_DETECTION_SCRIPT")] FirstDetectionScript = 2,
    [pbr::OriginalName("EX_REASON_CODE_FIRST_DETECTION_CRITERIA")] FirstDetectionCriteria = 3,
    [pbr::OriginalName("EX_REASON_CODE_CHECK_REFERENCE_COUNT")] CheckReferenceCount = 4,
    [pbr::OriginalName("EX_REASON_CODE_ELIGIBILITY")] Eligibility = 5,
    [pbr::OriginalName("EX_REASON_CODE_ELIGIBILITY_RAM")] EligibilityRam = 6,
    [pbr::OriginalName("EX_REASON_CODE_ELIGIBILITY_BATTERY")] EligibilityBattery = 7,
    [pbr::OriginalName("EX_REASON_CODE_ELIGIBILITY_DISK")] EligibilityDisk = 8,
    [pbr::OriginalName("EX_REASON_CODE_ELIGIBILITY_CONTINGENCY")] EligibilityContingency = 9,
    [pbr::OriginalName("EX_REASON_CODE_DOWNLOAD")] Download = 10,
    [pbr::OriginalName("EX_REASON_CODE_DOWNLOAD_BITS")] DownloadBits = 11,
    [pbr::OriginalName("EX_REASON_CODE_DOWNLOAD_ADAPTIVA")] DownloadAdaptiva = 12,
    [pbr::OriginalName("EX_REASON_CODE_DOWNLOAD_NOMAD")] DownloadNomad = 13,
    [pbr::OriginalName("EX_REASON_CODE_SANITIZE_CACHE")] SanitizeCache = 14,
    [pbr::OriginalName("EX_REASON_CODE_TRANSFORM_CACHE")] TransformCache = 15,
    [pbr::OriginalName("EX_REASON_CODE_EXEC")] Exec = 16,
    [pbr::OriginalName("EX_REASON_CODE_EXEC_TIMED_OUT")] ExecTimedOut = 17,
    [pbr::OriginalName("EX_REASON_CODE_EXEC_DEFERRED")] ExecDeferred = 18,
    [pbr::OriginalName("EX_REASON_CODE_EXEC_UEM_DEFERRED")] ExecUemDeferred = 19,
    [pbr::OriginalName("EX_REASON_CODE_EXEC_REBOOT")] ExecReboot = 20,
    [pbr::OriginalName("EX_REASON_CODE_EXEC_MSI_ALREADY_RUN")] ExecMsiAlreadyRun = 21,
    [pbr::OriginalName("EX_REASON_CODE_EXEC_EXIT_CODE_MISMATCH")] ExecExitCodeMismatch = 22,
    [pbr::OriginalName("EX_REASON_CODE_EXEC_EXIT_CODE_IGNORED")] ExecExitCodeIgnored = 23,
    [pbr::OriginalName("EX_REASON_CODE_EXEC_OTHER_ERROR")] ExecOtherError = 24,
    [pbr::OriginalName("EX_REASON_CODE_FINAL_DETECTION")] FinalDetection = 25,
    [pbr::OriginalName("EX_REASON_CODE_FINAL_DETECTION_SCRIPT")] FinalDetectionScript = 26,
    [pbr::OriginalName("EX_REASON_CODE_FINAL_DETECTION_CRITERIA")] FinalDetectionCriteria = 27,
    [pbr::OriginalName("EX_REASON_CODE_EXEC_INSTALL_SCHEDULED")] ExecInstallScheduled = 28,
    [pbr::OriginalName("EX_REASON_CODE_DOWNLOAD_SCHEDULED")] DownloadScheduled = 29,
  }

  /// <summary>
  /// Like RefreshDetailsResourceType, 0 is App, so an unset field reads as an app resource.
  /// </summary>
  public enum DeploymentResourceType {
    [pbr::OriginalName("DEPLOYMENT_RESOURCE_TYPE_APP")] App = 0,
    [pbr::OriginalName("DEPLOYMENT_RESOURCE_TYPE_TARGETED_SYSTEM_UPDATE")] TargetedSystemUpdate = 1,
  }

  /// <summary>
  /// Its schema names, such as EVT_DSM, lack the type-name prefix used by every other enum here, so
  /// the JSON names are the short EVT_ forms. EvtDsm at 0 is also what an unset field reads as.
  /// </summary>
  public enum EventSource {
    [pbr::OriginalName("EVT_DSM")] EvtDsm = 0,
    [pbr::OriginalName("EVT_HUB")] EvtHub = 1,
    [pbr::OriginalName("EVT_SFD")] EvtSfd = 2,
    [pbr::OriginalName("EVT_WF")] EvtWf = 3,
  }

  #endregion
}

#endregion Designer generated code
