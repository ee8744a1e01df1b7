/*
 * Holds fixed names used across the agent: a report display name, a package family name, config
 * file names, service and IPC names, HTTP error labels, shortcut file names, a configuration key
 * and a registry location. The class inherits CommonConstants, so those members are reachable
 * through AppConstants too.
 */
using EvviNo.Hub.Common;

namespace VELVEREN.Win32.Agent.Entity
{
    public class AppConstants : CommonConstants
    {
        #region LORDADEX PLATOFORM

        public const string WindowsAgentNameInHubReport = "EvviNo Intelligent Hub";

        public const string WinUiPackageFamilyName = "LanvaRenLLC.EvviNoIntelligentHubWinUI";

        #endregion LORDADEX PLATOFORM

        public const string LocalSecurityConfigFile = "LocalSecurity.cfg";
        public const string PasscodePolicyProfileConfig = "PasscodeProfile.cfg";

        #region Service names and Shutdown time out

        public const string OldServiceName = "LanvarenWin32Service";
        public const string OldServiceDisplayName = "Lanvaren Win32 Service";
        public const string AdvancedRemoteManagementIpcServerName = "VeltaLio.IPC.Windows.Server";
        // constant related for http error response.
        public const string UnauthorizedError = "Unauthorized";
        /// <summary>
        /// UnauthorizedError and ForbiddenError use the same words as the matching HTTP reason
        /// phrases.
        /// </summary>
        public const string InternalServerError = "InternalServerError";
        public const string HttpError = "HttpError";
        public const string ForbiddenError = "Forbidden";

        #endregion Service names and Shutdown time out

        #region Shortcuts
        /// <summary>
        /// ShortcutName is the same file name that ends AgentConstants.LanvarenShortcutPath, and
        /// the notifier name is the same file name that ends
        /// AgentConstants.NotificationShortcutFileName.
        /// </summary>
        public const string ShortcutName = "Lanvaren.lnk";
        public const string EvtetoLanvarenShortcutName = "EvviNo Notifier.lnk";
        #endregion Shortcuts

		#region agent config
		public const string ApplicationConfigUuid = "application_configuration_uuid";

		#endregion

		#region Developer_Mode
		/// <summary>
		/// The subkey path has no hive in front; AllowDevelopmentWithoutDevLicense is a value name
		/// under it.
		/// </summary>
		public const string DeveloperModeKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\AppModelUnlock";
		public const string AllowDevelopmentWithoutDevLicense = "AllowDevelopmentWithoutDevLicense";

        #endregion
    }
}
