/*
 * String tokens for launching virtual apps: URL kinds, browser and client types, a success status,
 * failure codes and a progress-ring marker.
 */
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Constants
{
    public static class VirtualAppConstants
    {
        public const string URL_TEMPLATE = "URL_TEMPLATE";
        public const string URL_LAUNCHABLE = "URL_LAUNCHABLE";
        public const string URL_FILE_DOWNLOAD = "URL_FILE_DOWNLOAD";
        public const string BROWSER_NPAPI_SUPPORTED = "BROWSER_NPAPI_SUPPORTED";
        public const string BROWSER_ANY = "BROWSER_ANY";
        public const string CITRIX_RECEIVER = "CITRIX_RECEIVER";
        public const string HORIZON_VIEW = "HORIZON_VIEW";
        /// <summary>
        /// The client type values drop the CLIENT_TYPE_ prefix, so NATIVE and BROWSER are what the
        /// strings hold.
        /// </summary>
        public const string CLIENT_TYPE_NATIVE = "NATIVE";
        public const string CLIENT_TYPE_BROWSER = "BROWSER";
        /// <summary>
        /// Success is mixed case, unlike the upper-case tokens above, so an exact comparison must
        /// keep its casing.
        /// </summary>
        public const string STATUS_SUCCESS = "Success";
        /// <summary>
        /// The two password failure codes are dotted codes of different shapes, so each must be
        /// matched in full.
        /// </summary>
        public const string STATUS_FAILURE_CODE_PASSWORD_NOTFOUND = "appLaunch.passwordNotFound.error";
        public const string STATUS_FAILURE_CODE_PASSWORD_INVALID = "app.launch.passwordDialog.password.invalid";

        /// <summary>
        /// Constant referring to the fragment in access denied error response.
        /// </summary>
        public const string STATUS_FAILURE_CODE_ACCESS_DENIED_FRAGMENT = "access.denied";
        /// <summary>
        /// Holds a phrase with spaces rather than a token.
        /// </summary>
        public const string SHOW_PROGRESS_RING = "Show Progress Ring";
        public const string CITRIX = "CITRIX";
    }
}
