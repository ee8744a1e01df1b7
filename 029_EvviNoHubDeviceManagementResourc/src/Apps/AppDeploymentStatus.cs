/*
 * Codes for each deployment stage, from first detection (0x1xx) to final detection (0x9xx). The
 * high byte names the stage; in most stages the low byte is 0 for in progress, 1 for failed and 2
 * for successful.
 */
namespace EvviNo.Hub.DeviceManagementResources.Apps;

/// <summary>
/// App Deployment status for sending to Asagent
/// </summary>
/// <remarks>
/// Hexadecimal is used to easily identify a group of status as this code will be used only by Hub agent
/// Each status code will be incremented by 1 extra for queued and failed
/// </remarks>
public enum AppDeploymentStatus
{
    #region Prefix with a failed status for easy identification

    FIRST_DETECTION_FAILED = 0x101,

    CHECK_REFERENCE_COUNT_FAILED = 0x201,

    REQUIREMENTS_EVALUATION_FAILED = 0x301,

    DEPENDENCIES_FAILED = 0x401,

    SANITIZE_CACHE_FAILED = 0x501,

    /// <summary>
    /// The download stage adds two pending states, so in progress is 0x601, pending retry 0x602,
    /// failed 0x603 and successful 0x604.
    /// </summary>
    DOWNLOAD_CONTENT_FAILED = 0x603,

    TRANSFORM_CACHE_FAILED = 0x701,

    /// <summary>
    /// Execution follows the download layout (0x801 to 0x804) and adds pending reboot (0x805) and
    /// deferred (0x806).
    /// </summary>
    EXEC_DEPLOYMENT_FAILED = 0x803,

    FINAL_DETECTION_FAILED = 0x901,

    #endregion

    #region Prefix with the status reason for start codes

    FIRST_DETECTION_INPROGRESS = 0x100,
    FIRST_DETECTION_SUCCESSFUL = 0x102,

    CHECK_REFERENCE_COUNT_INPROGRESS = 0x200,
    CHECK_REFERENCE_COUNT_SUCCESSFUL = 0x202,

    REQUIREMENTS_EVALUATION_INPROGRESS = 0x300,
    REQUIREMENTS_EVALUATION_SUCCESSFUL = 0x302,

    DEPENDENCIES_INPROGRESS = 0x400,
    DEPENDENCIES_SUCCESSFUL = 0x402,

    SANITIZE_CACHE_INPROGRESS = 0x500,
    SANITIZE_CACHE_SUCCESSFUL = 0x502,

    /// <summary>
    /// 0x600 and 0x800 are waiting states that come before the stage's in-progress code.
    /// </summary>
    PENDING_NETWORK_CONNECTIVITY = 0x600,

    DOWNLOAD_CONTENT_INPROGRESS = 0x601,

    PENDING_DOWNLOAD_RETRY = 0x602,

    DOWNLOAD_CONTENT_SUCCESSFUL = 0x604,

    TRANSFORM_CACHE_INPROGRESS = 0x700,

    TRANSFORM_CACHE_SUCCESSFUL = 0x702,

    PENDING_USER_SESSION = 0x800,

    EXEC_DEPLOYMENT_INPROGRESS = 0x801,

    PENDING_EXEC_DEPLOYMENT_RETRY = 0x802,

    EXEC_DEPLOYMENT_SUCCESSFUL = 0x804,

    PENDING_REBOOT = 0x805,

    EXEC_DEPLOYMENT_DEFERRED = 0x806,

    FINAL_DETECTION_INPROGRESS = 0x900,

    FINAL_DETECTION_SUCCESSFUL = 0x902,

    #endregion
}
