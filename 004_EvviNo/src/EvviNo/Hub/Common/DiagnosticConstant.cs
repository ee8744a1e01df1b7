namespace EvviNo.Hub.Common
{
    /// <summary>
    /// Class for constant values of Diagnostic service
    /// </summary>
    public static class DiagnosticConstant
    {
        /// <summary>
        /// Name of diagnostic xml.
        /// </summary>
        public const string DiagnosticsXML = "Diagnostics.xml";

        /// <summary>
        /// Name of the folder for storing Logs.
        /// </summary>
        public const string DiagnosticsLogFolder = "Diagnostics_EvteTo_Hub";

        /// <summary>
        /// Diagnostic Root Node
        /// </summary>
        public const string Diagnostics = "Diagnostics";

        /// <summary>
        /// Diagnostic package type
        /// </summary>
        public const string PackageNode = "Package";

        /// <summary>
        /// Diagnostic package type
        /// </summary>
        public const string PackageType = "Type";

        /// <summary>
        /// Diagnostic Node
        /// </summary>
        public const string PackageItemNode = "PackageItem";

        /// <summary>
        /// Name of attribute 
        /// </summary>
        public const string Name = "Name";

        /// <summary>
        /// Diagnostic Folder Node
        /// </summary>
        public const string FolderNode = "Folder";

        /// <summary>
        /// Folder Path attribute
        /// </summary>
        public const string FolderPath = "Path";

        /// <summary>
        /// Folder filters attribute
        /// </summary>
        public const string FileFilter = "FileFilter";

        /// <summary>
        /// Identifies if the folder is user specific.
        /// </summary>
        public const string IsUserFolder = "IsUserFolder";

        /// <summary>
        /// EventLog Node for logging specific event types.
        /// </summary>
        public const string EventLogNode = "EventLog";

        /// <summary>
        /// Name of the EventLog to be collected
        /// </summary>
        public const string EventLogName = "Name";

        /// <summary>
        /// Time for Collecting logs From EventLog.
        /// </summary>
        public const string EventLogTimeBegin = "TimeBegin";

        /// <summary>
        /// Time for Collecting logs From EventLog.
        /// </summary>
        public const string EventLogTimeEnd = "TimeEnd";

        /// <summary>
        /// Node for collecting data for a specific registry key
        /// </summary>
        public const string RegistryKeyNode = "RegistryKey";

        /// <summary>
        /// Registry Key
        /// </summary>
        public const string Key = "Key";

        /// <summary>
        /// Registry Key 64 Bit
        /// </summary>
        public const string RegistryKeyWin64 = "Win64";

        /// <summary>
        /// Registry Key Recursive
        /// </summary>
        public const string RegistryKeyRecurse = "Recurse";

        /// <summary>
        /// Registry Key Recursive
        /// </summary>
        public const string RegistrySubKey = "SubKey";

        /// <summary>
        /// User Identity Node
        /// </summary>
        public const string EnvironmentKeyNode = "Environment";

        /// <summary>
        /// Log Level
        /// </summary>
        public const string LogLevel = "LogLevel";

        /// <summary>
        /// Log Level
        /// </summary>
        public const string Information = "information";

        /// <summary>
        /// Services Prefix
        /// </summary>
        public const string Services = "Services";

        /// <summary>
        /// Registry Key Prefix
        /// </summary>
        public const string HKLM = "HKLM";

        /// <summary>
        /// The diagnostics package folder name as defined on the server.
        /// </summary>
        public const string DiagnosticPackageFolderName = "DeviceLogs";

        /// <summary>
        /// File name for saving the EventLog.
        /// </summary>
        public const string EventLogFileName = "EventLogs.evtx";

        /// <summary>
        /// File name for saving the Registry export.
        /// </summary>
        public const string RegistryExportFileName = "RegistryExport.txt";

        /// <summary>
        /// Display Name of the Services.
        /// </summary>
        public const string ServiceDisplayName = "DisplayName";

        /// <summary>
        /// Name of the Services.
        /// </summary>
        public const string ServiceName = "Name";

        /// <summary>
        /// Win32 Process class name visible through WMI.
        /// </summary>
        public const string Win32Process = "Win32_Process";

        /// <summary>
        /// Win32 Services class name visible through WMI.
        /// </summary>
        public const string Win32Service = "Win32_Service";

        /// <summary>
        /// These six values are WMI property names of Win32_Service and must match them exactly.
        /// </summary>
        public const string ServiceType = "ServiceType";

        public const string ServiceStartMode = "StartMode";

        public const string ServiceState = "State";

        public const string ServiceStatus = "Status";

        public const string ServiceExitCode = "ExitCode";

        /// <summary>
        /// These two are WMI property names of Win32_Process.
        /// </summary>
        public const string CreationDate = "CreationDate";

        public const string ExecutablePath = "ExecutablePath";

        /// <summary>
        /// The device status report file name, this report will be generated by process before
        /// sending reaffirm event
        /// </summary>
        public const string DeviceStatusReportHTMLFileName = "HubStatus.html";

        /// <summary>
        /// Report tool used for collection Device Status Report
        /// </summary>
        public const string DeviceStatusForTroubleshooting = "DeviceStatusForTroubleshooting";

        /// <summary>
        /// MDM Diagnostics Tool
        /// </summary>
        public const string MdmDiagnosticsTool = "MdmDiagnosticsTool.exe";

        /// <summary>
        /// For Checking Schtask Name
        /// </summary>
        public const string DMClient = "DMClient";

        /// <summary>
        /// User Log Folder Prefix
        /// </summary>
        public const string UserLogFolderPrefix = "userlogs_";

        /// <summary>
        /// For Unique Device Identifier
        /// </summary>
        public const string Id = "Id";
    }
}
