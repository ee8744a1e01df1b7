/*
 * Groups fixed values for the agent and builds Start menu shortcut paths at run time. The constant
 * fields are copied into callers at build time, while the static properties call
 * Environment.GetFolderPath on every read, so each returns the current all-users Start menu path
 * and nothing is cached. Like AppConstants, the class inherits CommonConstants.
 */
using System;
using EvviNo.Hub.Common;

namespace VELVEREN.Win32.Agent.Entity
{
    public class AgentConstants : CommonConstants
    {

        #region Service names and Shutdown time out

        public const string RequestProtocol = "https://";

        /// <summary>
        /// Justification for suppressing analyzer messages on injected loggers.
        /// </summary>
        public const string LoggerSuppressMessage = "The logger is injected by the container and used for diagnostics only.";

        public const string TelemetryBundleId = "com.lanvaren.telemetry";

        #endregion Service names and Shutdown time out

        #region software

        /// <summary>
        /// The timeout is a string, not a number, so any use as a duration needs parsing first.
        /// </summary>
        public const string SystemTrayNotificationTimeOut = "15000";
        /// <summary>
        /// A dotted resource name, in the form used for embedded resources, not a file system path.
        /// </summary>
        public const string SystemTrayIconPath = "VELVEREN.ProtectionAgent.Utilities.icon.ico";
        public const string SeededSalt = "<seeded-salt>";
        #endregion software

		#region WinRT Cloud Message Service

		public const string RestartService = "RestartService";

		/// <summary>
		/// These three are plain int values with no unit attached in this code.
		/// </summary>
		public const int HmacAutoRecoveryDelay = 300;

		public const int DefaultSampleInterval = 360;

		public const int PowershellExecutionDefaultTimeout = 300;

        #endregion WinRT Cloud Message Service

        #region WinRT Detail creator

        /// <summary>
        /// Only this timeout and FailedWorkflowScheduleIntervalHours carry their unit in the name.
        /// </summary>
        public const int BranchCacheCommandTimeoutSeconds = 60;
        #endregion

        #region WinRt Single WorkFlow

        public const int FailedWorkflowScheduleIntervalHours = 24;

		#endregion

		#region BitLocker
		public const int DefaultEncryptionMethod = 3;
		public const int DefaultMinPasswordLength = 8;

        #endregion

        /// <summary>
        /// The constant for lordadex intelligence feature on Windows Desktop.
        /// </summary>
        public const string ExpectedWs1VersionForSso = "3.1.0.0";

        /// <summary>
        /// The upper-case argument text pairs by name with the AllowCheckoutToLoggedInUser setting
        /// key, whose text is a different string.
        /// </summary>
        public const string AllowCheckoutToLoggedInUserArgument = "ASSIGNTOLOGGEDINUSER";

        public const string EmptyResponseFromIpc = "EmptyResponseFromIpc";

        #region WinRT Messaging 

        /// <summary>
        /// HTTP header names are matched without regard to case, so the mixed casing here does not
        /// matter for lookups that follow that rule.
        /// </summary>
        public const string LanvarenServerVersionHeader = "x-aw-version";
        public const string LanvarenCorrelationHeader = "X-Correlation-ID";

        #endregion

        public const string MessagingDbName = "UEM.PersistentQueue.Data.litedb";

        public const int DefaultSfdInstallRetryInterval = 5;
        public const int DefaultSfdInstallRetryCount = 5;

        #region Conditional Access
        public const string GoogleEvConditionalAccessNotFoundMessage = "Conditional Access configuration not found";
        #endregion

        public static string LanvarenShortcutPath
        {
            get
            {
                // The file name at the end is the same text as AppConstants.ShortcutName.
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu) + @"\Programs\Lanvaren\Lanvaren.lnk";
            }
        }

        public static string EvtetoLanvarenShortcutPath
        {
            get
            {
                // Returns the folder under Programs only, with no .lnk file name at the end.
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu) + @"\Programs\Lanvaren";
            }
        }

        /// <summary>
        /// GR-26.03. This is the path where the shortcut is to be stored and notification will notify with this shortcut.
        /// </summary>
        public static string NotificationDirectoryName
        {
            // The base of NotificationShortcutFileName below, so changing this folder moves that
            // file path too.
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu) + @"\Programs";
            }
        }

        public static string NotificationShortcutFileName
        {
            get
            {
                // The appended file name is the same text as
                // AppConstants.EvtetoLanvarenShortcutName.
                return NotificationDirectoryName + @"\EvviNo Notifier.lnk";
            }
        }

        public static string EvtetoLanvarenShortcutWrongPathWithName
        {
            get
            {
                // This path sits directly in the Start menu root, not under Programs like the
                // other paths in this class.
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu) + @"\EvteTo LanvaRen.lnk";
            }
        }

        //Default duration for offline domain join step to report success after ODJ successful
        public const int DefaultWorkflowOfflineDomainJoinStepCompletionDelay = 60000;
    }
}
