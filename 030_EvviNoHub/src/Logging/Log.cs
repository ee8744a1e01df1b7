/*
 * Central static entry point for application logging. It holds a lazily created default logger,
 * the default level, retention and file-size limits, and the JSON text used as a default settings
 * file. The static constructor resolves the entry assembly name once, and the settings file paths
 * in a log folder are built from that name. Loggers come from a Microsoft.Extensions.Logging
 * factory backed by the Serilog provider, so they write through whatever global Serilog logger has
 * been configured. Extension helpers log process and architecture details and open a scope that
 * tags entries with a log file name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Logging;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using Serilog.Formatting;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace EvviNo.Hub.Logging
{
    [ExcludeFromCodeCoverage]
    public static class Log
    {
        /// <summary>
        /// Used as the fallback level and inlined into DefaultLogSettingsJson, where ToSeriLogLevel
        /// turns Debug into Serilog's Debug name.
        /// </summary>
        public const LogLevel DefaultLogLevel = LogLevel.Debug;
        public const string DefaultSettingsFileName = "Logging.Default.json";

        /// <summary>
        /// Passed to the file sink as the count of rolled files to keep.
        /// </summary>
        public const int DefaultRetentionDays = 14;
        /// <summary>
        /// 50 × 1024 × 1024 bytes, matching the literal in the SfdLog block of
        /// DefaultLogSettingsJson.
        /// </summary>
        public const long DefaultFileSizeLimitBytes = 52428800;

        /// <summary>
        /// Set once in the static constructor; it is an empty string when the assembly lookup
        /// throws.
        /// </summary>
        public static readonly string AssemblyName;

        /// <summary>
        /// Backing field for Logger; null until the first read or an explicit assignment.
        /// </summary>
        private static ILogger logger = null;

        static Log()
        {
            // Runs before any member is used, so AssemblySettingsFile always sees the resolved
            // name.
            AssemblyName = GetEntryOrExecutingAssemblyName();

            // Adds DebugTraceListener.Listener to the trace listeners once per process, so Trace
            // calls such as the TraceError in GetEntryOrExecutingAssemblyName are also delivered
            // to it.
            Trace.Listeners.Add(DebugTraceListener.Listener);
        }

        public static ILogger Logger
        {
            // Builds a logger with category EvviNo.Hub on the first read. A value set through the
            // setter replaces it, and assigning null makes the next read create a new one.
            get { return logger ?? (logger = CreateLogger()); }
            set { logger = value; }
        }

        /// <summary>
        /// Set to true by TryWriteToSeqServer once the Seq sink is added; LogAssemblyInfo reports
        /// it.
        /// </summary>
        public static bool SeqEnabled { get; set; }

        /// <summary>
        /// Key of the scope property added by BeginLogFileScope.
        /// </summary>
        internal const string LogNameScopePropertyName = "EvviNo.Hub.Logging.Log.Name";

        /// <summary>
        /// Rebuilt on each read. The minimum level comes from DefaultLogLevel, and Microsoft and
        /// System sources are raised to Warning. The SfdLog block repeats DefaultFileSizeLimitBytes
        /// and DefaultRetentionDays as literals, so the constants and this text must be changed
        /// together. LoadConfigFile writes this text to disk when no settings file exists.
        /// </summary>
        public static string DefaultLogSettingsJson => @"{
    ""Serilog"": {
        ""MinimumLevel"": {
            ""Default"" : """ + DefaultLogLevel.ToSeriLogLevel().ToString() + @""",
            ""Override"" : {
                ""Microsoft"": ""Warning"",
                ""System"": ""Warning""
            }
        }
    },
    ""SfdLog"": {
        ""FileSizeLimitBytes"": 52428800,
        ""RetentionDays"": 14
    }
}";

        public static string DefaultSettingsFile(string logPath)
        {
            return Path.Combine(logPath, DefaultSettingsFileName);
        }

        public static string AssemblySettingsFile(string logPath)
        {
            // The Replace rewrites only a name ending in .dll. For a name such as Agent the result
            // is Logging.Agent.json. ConfigureLogger builds the same path inline.
            return Path.Combine(logPath, $"Logging.{AssemblyName}.json".Replace(".dll.json",".exe.json"));
        }

        public static void LogAssemblyInfo(ILogger logger, string[] args)
        {
            Architecture osArch = RuntimeInformation.OSArchitecture;
            Architecture processArch = RuntimeInformation.ProcessArchitecture;
            // A pointer size of 8 bytes means the process runs as 64-bit.
            bool is64Bit = IntPtr.Size == 8;
            var assemblyName = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName();
            // FriendlyName is the app domain name. The version comes from the entry assembly, or
            // from the executing one when there is no entry assembly.
            logger.LogInformation("Assembly: {AssemblyName}, Version: {Version}.", AppDomain.CurrentDomain.FriendlyName, assemblyName.Version);
            logger.LogInformation("Arch: {Arch}, Processor: {ProcArch}, 64bit: {Is64Bit}, Seq enabled: {SeqEnabled}", 
                osArch, processArch, is64Bit, SeqEnabled);
            // Null arguments are skipped; an empty array logs an empty Arguments line.
            if (args != null)
            {
                logger.LogInformation("Arguments: {Args}", string.Join(" ", args));
            }
        }

        public static string GetEntryOrExecutingAssemblyName(bool includeFullPath = false)
        {
            try
            {
                var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                // Location is turned into a local file path through Uri. Any failure, including an
                // empty Location that Uri rejects, returns an empty string.
                return includeFullPath ? new Uri(assembly.Location).LocalPath : assembly.GetName().Name;
            }
            catch (Exception ex)
            {
                Trace.TraceError($"Log.GetEntryOrExecutingAssemblyName {ex}");
                return string.Empty;
            }
        }

        public static (string[] namespaces, string logName, LogRetentionType retentionType) CreateEntry(string[] namespaces, string logName, LogRetentionType retentionType = LogRetentionType.Default)
        {
            // Appends "-.log" so that daily rolling inserts the date before the extension; for
            // example "hub" becomes "hub-.log" and produces files named hub-<date>.log.
            return (namespaces, logName + "-.log", retentionType);
        }

        public static ILogger CreateLogger(string categoryName)
        {
            // Each call builds a new factory wired to the Serilog provider, which writes through
            // the global Serilog logger.
            using (var factory = LoggerFactory.Create(builder => builder.AddSerilog()))
            {
                return factory.CreateLogger(categoryName);
            }
        }

        public static ILogger<T> CreateLogger<T>()
        {
            using (var factory = LoggerFactory.Create(builder => builder.AddSerilog()))
            {
                return factory.CreateLogger<T>();
            }
        }

        /// <summary>
        /// Default category used by the Logger property.
        /// </summary>
        public static ILogger CreateLogger() => CreateLogger("EvviNo.Hub");

        public static IDisposable BeginLogFileScope(this ILogger logger, string logFileName, LogRetentionType logRetentionType = LogRetentionType.Default)
        {
            // Entries logged inside the returned scope carry the file name under
            // LogNameScopePropertyName; dispose the result to end the scope.
            return logger.BeginScope(new Dictionary<string, object>{ { LogNameScopePropertyName, logFileName } });
        }
    }
}
