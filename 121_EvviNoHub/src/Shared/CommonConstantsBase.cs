/*
 * Holds the shared install, product, registry and log folder names, and builds two default log
 * paths from them. DefaultLogsPath combines the machine-wide common application data folder with
 * the older company and product names. DefaultUserLogsPath combines the per-user local application
 * data folder with the current names, so the two paths differ below the root as well as at it.
 */
namespace EvviNo.Hub.Shared
{
    using System.Diagnostics.CodeAnalysis;
    using System.IO;

    /// <summary>
    ///     Defines common constants used between projects.
    /// </summary>
    public class CommonConstantsBase
    {
        /// <summary>
        /// Common directories and files.
        /// </summary>
        public const string Company = "EvviNo";
        public const string CompanyOld = "LanvaRen";

        public const string InstallDir = "INSTALLDIR";
        public const string ProductName = "IntelligentHub";
        public const string ProductNameOld = "UnifiedAgent";

        public const string LanvarenRegistryKey = @"SOFTWARE\LANVAREN";
        public const string RenvivanRegistryKey = @"SOFTWARE\Renvivan";

        public const string SeqServerUrlValueName = "SeqServerUrl";

        public const string LogFolderName = "Logs";

        /// <summary>
        ///     Prevents a default instance of the <see cref="CommonConstantsBase" /> class from being created.
        /// </summary>
        [ExcludeFromCodeCoverage]
        protected CommonConstantsBase()
        {
        }

        /// <summary>
        /// Recomputed on every read rather than cached, giving e.g. &lt;common data
        /// folder&gt;\LanvaRen\UnifiedAgent\Logs; the folder is not created here.
        /// </summary>
        public static string DefaultLogsPath =>
            Path.Combine(
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData),
                CommonConstantsBase.CompanyOld,
                CommonConstantsBase.ProductNameOld,
                CommonConstantsBase.LogFolderName);

        /// <summary>
        /// Resolved for the running account, so each user gets a separate folder; it uses Company
        /// and ProductName rather than their Old variants.
        /// </summary>
        public static string DefaultUserLogsPath =>
            Path.Combine(
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
                CommonConstantsBase.Company,
                CommonConstantsBase.ProductName,
                CommonConstantsBase.LogFolderName);

        public static class DebugContexts
        {
            // IPC
            public const string IpcDebugContexts = "IpcDebugContexts";
        }
    }
}
