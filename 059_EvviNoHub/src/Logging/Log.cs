/*
 * Static entry point that hands out Microsoft.Extensions.Logging loggers backed by Serilog,
 * together with helpers for log paths, startup diagnostics and correlation scopes. Loggers come
 * from LoggerFactory when one is assigned; otherwise a new factory wraps the current global
 * Serilog logger, and Logger is created lazily on first read. The static constructor hooks
 * DebugTraceListener into Trace so trace output lands in the same log. The scope helpers set
 * CorrelationContext for the current flow and push a logger scope that carries the id. They return
 * a disposable that restores the previous id or clears it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;
using Serilog;
using Serilog.Events;
using Serilog.Extensions.Logging;
using EvviNo.Hub.Shared;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace EvviNo.Hub.Logging
{
    public static class Log
    {
        /// <summary>
        /// {ProcessId,5} and {ThreadId,5} pad to five characters, and :l writes strings without
        /// quotes.
        /// </summary>
        public const string OutputTemplate = "{UtcTimestamp:yyyy-MM-ddTHH:mm:ss.ffff}Z [{ProcessId,5}:{ThreadId,5}] [{Level:u3}] {Message:l} {Properties:l} {Exception}{NewLine}";
        public const string ConsoleOutputTemplate = "{UtcTimestamp:yyyy-MM-ddTHH:mm:ss.ffff}Z [{ProcessId}:{ThreadId}] [{Level:u3}] {Message:l} {NewLine}{Exception}";
        public const LogLevel DefaultLogLevel = LogLevel.Debug;
        public const string DefaultSettingsFileName = "Logging.Default.json";
        public const int DefaultRetentionDays = 14;
        public const long DefaultFileSizeLimitBytes = 52428800; // 50 MiB
        /// <summary>
        /// Passed inverted as AddSerilog's dispose argument: while false, the provider of each new
        /// factory disposes the Serilog logger it wraps.
        /// </summary>
        public static bool StaticLogger { get; set; } = false; // Default is false to create a non-static logger isn't a singleton per class or parent class.
        public const string LogNameScopePropertyName = "EvviNo.Hub.Logging.Log.Name";
        private static ILogger logger;

        /// <summary>
        /// The static constructor runs once, before first use of the type, so the listener is added
        /// a single time.
        /// </summary>
        static Log()
        {
            // Add debug listener to redirect debug messages to log
            Trace.Listeners.Add(DebugTraceListener.Listener);
        }

        public static string DefaultSettingsFile => Path.Combine(CommonConstantsBase.DefaultLogsPath, DefaultSettingsFileName);
        /// <summary>
        /// The name is "Logging." + AssemblyName + ".json"; the Replace only has an effect when
        /// AssemblyName ends in ".dll", so "Foo.dll" gives "Logging.Foo.exe.json".
        /// </summary>
        public static string AssemblySettingsFile => Path.Combine(CommonConstantsBase.DefaultLogsPath, ("Logging." + AssemblyName + ".json").Replace(".dll.json", ".exe.json"));
        /// <summary>
        /// The first literal is verbatim only, with single braces; the second is interpolated,
        /// where doubled braces become single ones. The result sets the minimum level to Debug,
        /// overrides Microsoft and System to Warning, and sets LogFormat to 1.
        /// </summary>
        public static string DefaultLogSettingsJson => @" {
    ""Serilog"": {
        ""MinimumLevel"": {
            ""Default"" : """ + DefaultLogLevel.ToString() + $@""",
	        ""Override"" : {{
                ""Microsoft"": ""Warning"",
	            ""System"": ""Warning""
            }}
        }},
        ""LogFormat"": 1
    }}
}}";
        /// <summary>
        /// Resolved at type initialisation; this is an empty string if the lookup throws.
        /// </summary>
        public static readonly string AssemblyName = GetEntryOrExecutingAssemblyName();
        /// <summary>
        /// The lookbehind selects the token after "--password", case-insensitively, so "--password
        /// secret" becomes "--password ******"; no match timeout applies.
        /// </summary>
        private static readonly Regex PasswordRegex = new Regex(@"(?<=--password\s*(?:=\s*)?)[^\s]+", RegexOptions.IgnoreCase, System.Threading.Timeout.InfiniteTimeSpan);

        public static bool SeqEnabled { get; set; }

        public static ILogger Logger
        {
            // Created on the first read via CreateLogger(), unless a value has been assigned
            // first.
            get => logger ??= CreateLogger();

            set => logger = value;
        }

        /// <summary>
        /// While this is null, every CreateLogger call builds a new factory over
        /// Serilog.Log.Logger.
        /// </summary>
        public static ILoggerFactory LoggerFactory { get; set; }
        public static void LogAssemblyInfo(ILogger logger, string[] args)
        {
            var arch = RuntimeInformation.OSArchitecture;
            var processorArch = RuntimeInformation.ProcessArchitecture;
            // A pointer size of 8 bytes means the process runs as 64-bit.
            var is64bit = IntPtr.Size == 8;

            var name = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName();
            logger.LogInformation("Assembly: {AssemblyName}, Version: {Version}.", AppDomain.CurrentDomain.FriendlyName, name.Version);
            logger.LogInformation("Arch: {Arch}, Processor: {Processor}, 64bit: {Is64Bit}, Seq enabled: {SeqEnabled}", arch, processorArch, is64bit, SeqEnabled);
            if (args != null)
            {
                // Arguments are joined with spaces before masking, so a password given as a
                // separate argument is still matched.
                logger.LogInformation("Arguments: {Args}", PasswordRegex.Replace(string.Join(" ", args), "******"));
            }
        }
        public static string GetEntryOrExecutingAssemblyName(bool includeFullPath = false)
        {
            try
            {
                var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                // With includeFullPath the assembly Location is turned into a local file path;
                // otherwise only the simple name is returned.
                return includeFullPath ? new Uri(assembly.Location).LocalPath : assembly.GetName().Name;
            }
            catch (Exception ex)
            {
                // Trace.TraceError goes through DebugTraceListener, so the failure is logged via
                // Serilog at Error.
                Trace.TraceError(string.Format("Log.GetEntryOrExecutingAssemblyName {0}", ex));
                return string.Empty;
            }
        }

        /// <summary>
        /// The SYSTEM account always gets the machine-wide folder. A non-admin request for the
        /// machine folder (userApp false) is sent to the per-user folder instead. An admin keeps
        /// the machine folder.
        /// </summary>
        public static string GetLogFolder(bool userApp = true)
        {
            using var identity = WindowsIdentity.GetCurrent();

            // First off, if we are running under system then log file should not be user specific
            if (identity.IsSystem)
            {
                userApp = false;
            }
            else if (!userApp)
            {
                // If it is system level then check if we are running under admin account or not
                var principal = new WindowsPrincipal(identity);
                bool isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);

                // If we are not running under admin account then log it as user app vs system app
                if (!isAdmin)
                {
                    userApp = true;
                }
            }

            return userApp ? CommonConstantsBase.DefaultUserLogsPath : CommonConstantsBase.DefaultLogsPath; // Default path is user path
        }

        public static (string[] Namespaces, string FileName, LogRetentionType RetentionType) CreateEntry(string[] namespaces, string logName, LogRetentionType retentionType = LogRetentionType.Default)
        {
            // Appends "-.log", so a logName of "Hub" gives "Hub-.log".
            return (namespaces, $"{logName}-.log", retentionType);
        }
        public static ILogger CreateLogger(string categoryName)
        {
            // The factory built here wraps whatever Serilog.Log.Logger holds at the moment of the
            // call.
            var loggerFactory = LoggerFactory ?? Microsoft.Extensions.Logging.LoggerFactory.Create(builder => builder.AddSerilog(Serilog.Log.Logger, !StaticLogger)); // add the Serilog LoggerProvider
            return loggerFactory.CreateLogger(categoryName);
        }
        public static ILogger<T> CreateLogger<T>()
        {
            var loggerFactory = LoggerFactory ?? Microsoft.Extensions.Logging.LoggerFactory.Create(builder => builder.AddSerilog(Serilog.Log.Logger, !StaticLogger)); // add the Serilog LoggerProvider
            return loggerFactory.CreateLogger<T>();
        }
        public static ILogger CreateLogger() => CreateLogger("EvviNo.Hub");

        public static IDisposable BeginLogFileScope(this ILogger logger, string logFileName, LogRetentionType logRetentionType = LogRetentionType.Default, string correlationId = null)
        {
            // The scope state holds the log file name under LogNameScopePropertyName, next to the
            // correlation id.
            return BeginScopeWithCorrelation(logger, correlationId, cid =>
                new Dictionary<string, object>
                {
                    [LogNameScopePropertyName] = logFileName,
                    ["CorrelationId"] = cid
                });
        }

        public static IDisposable BeginCorrelationIdScope(this ILogger logger, string correlationId = null)
        {
            return BeginScopeWithCorrelation(logger, correlationId, cid => new Dictionary<string, object> { ["CorrelationId"] = cid });
        }

        private static IDisposable BeginScopeWithCorrelation(ILogger logger, string correlationId, Func<string, Dictionary<string, object>> scopeStateFactory)
        {
            // Captured before any change so that disposing the scope can put it back.
            string originalCorrelationId = CorrelationContext.Current;

            // When the id is null, the flow's existing id is reused or a new Guid is made; any
            // non-null value, even an empty one, is set as given.
            if (correlationId == null) //If correlationId is null, we generate a new one if needed
            {
                correlationId = CorrelationContext.EnsureCorrelationId();
            }
            else //If a correlationId is provided, we use it as the Correlation Id
            {
                CorrelationContext.Set(correlationId);
            }

            // Logged before the logger scope opens, so this entry does not carry the scope's
            // properties.
            logger.LogInformation("Begin handling request with CorrelationId {CorrelationId}", CorrelationContext.Current);
            var scopeState = scopeStateFactory(correlationId);

            return new CorrelationScope(logger.BeginScope(scopeState), originalCorrelationId, logger);
        }

        /// <summary>
        /// Disposing this scope ends the logger scope and then restores the correlation id saved
        /// when the scope began.
        /// </summary>
        private sealed class CorrelationScope : IDisposable
        {
            private readonly IDisposable innerScope;
            private readonly string previousCorrelationId;
            private bool disposed;
            private readonly ILogger log;
            public CorrelationScope(IDisposable innerScope, string previousCorrelationId, ILogger logger)
            {
                this.innerScope = innerScope;
                this.previousCorrelationId = previousCorrelationId;
                log = logger;

            }
            public void Dispose()
            {
                // Makes Dispose idempotent; a second call does nothing.
                if (disposed)
                    return;

                disposed = true;
                // The logger scope ends first, so the "Finished" entry below is logged outside it.
                innerScope?.Dispose();
                // Nested scopes restore their parent's id silently; only the outermost scope,
                // which had no id before it, logs "Finished" and clears the context.
                if (!string.IsNullOrEmpty(previousCorrelationId))
                {
                    CorrelationContext.Set(previousCorrelationId);       // restore the parent correlationId
                }
                else
                {
                    log?.LogInformation("Finished handling request.");

                    CorrelationContext.Clear();
                }
            }
        }
    }
}
