/*
 * Shared constant names, plus the two log folder paths: the machine-wide path under common
 * application data uses the old company and product names, and the per-user path under local
 * application data uses the current ones. Log builds its settings-file paths and GetLogFolder's
 * result from these.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace EvviNo.Hub.Shared
{
    public class CommonConstantsBase
    {
        public const string Company = "EvviNo";
        public const string CompanyOld = "LanvaRen";
        public const string InstallDir = "INSTALLDIR";
        public const string ProductName = "IntelligentHub";
        public const string ProductNameOld = "UnifiedAgent";
        public const string LanvarenRegistryKey = @"SOFTWARE\LANVAREN";
        public const string RenvivanRegistryKey = @"SOFTWARE\Renvivan";
        public const string SeqServerUrlValueName = "SeqServerUrl";
        public const string LogFolderName = "Logs";

        // This is a static utility class so there is no need for it to have
        // constructor.
        [ExcludeFromCodeCoverage]
        protected CommonConstantsBase()
        { }

        /// <summary>
        /// With CommonApplicationData at C:\ProgramData, this gives
        /// C:\ProgramData\LanvaRen\UnifiedAgent\Logs.
        /// </summary>
        public static string DefaultLogsPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), CompanyOld, ProductNameOld, LogFolderName);
        public static string DefaultUserLogsPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Company, ProductName, LogFolderName);
        
        public static class DebugContexts
        {
            public const string IpcDebugContexts = "IpcDebugContexts";
        }
    }
}
