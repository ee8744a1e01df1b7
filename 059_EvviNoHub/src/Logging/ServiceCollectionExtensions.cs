using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyModel;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Extensions.Logging;
using SerilogEnricherCollection.Enricher;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using EvviNo.Hub.Shared;
using System.Diagnostics.CodeAnalysis;
using static EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.Utils;
using Microsoft.Win32;

namespace EvviNo.Hub.Logging
{
    /// <summary>
    /// Extension methods for <see cref="IServiceCollection"/>.
    /// </summary>
    public static class ServiceCollectionExtensions
    {
        #region WOA and Console Apps

        private static int logFormatType;

        private static readonly HubLogFormatter LogFormatter = new HubLogFormatter();

        /// <summary>
        /// Wire Microsoft Logging to Serilog before ConfigureLogger is invoked.
        /// </summary>
        /// <param name="services">Microsoft's IServiceCollection.</param>
        /// <returns>Microsoft's IServiceCollection.</returns>
        public static IServiceCollection AddLoggingToCollection(this IServiceCollection services)
        {
            services.AddLogging((builder) => builder.AddSerilog(Serilog.Log.Logger, !Log.StaticLogger));
            return services;
        }

        /// <summary>
        /// Configures logger for Windows 10 apps.
        /// </summary>
        /// <typeparam name="T">The type generating logs.</typeparam>
        /// <param name="services">Serivce collection to add logger to.</param>
        /// <param name="args">Assmebly arguments.</param>
        /// <returns>Configured Logger.</returns>
        public static ILogger<T> ConfigureLogger<T>(this IServiceCollection services, string[] args)
        {
            ConfigureLogger(services);
            var logger = Log.CreateLogger<T>();
            Log.LogAssemblyInfo(logger, args);
            return logger;
        }

        /// <summary>
        /// Configures logger for WOA and Console apps.
        /// </summary>
        /// <param name="services">Service collection to add Serilog logger to.</param>
        /// <param name="map">Mapping of source names to Sinks. Each Sink is for a sup-area which can log at a different level.</param>
        /// <param name="userApp">True to indicate WOA otherwise a console app.</param>
        /// <param name="writeToConsole">True to indicate if logs should be written to console.</param>
        /// <param name="logFileName">File name of base logs to use. Defaults to EntryAssembly name.</param>
        /// <param name="settingsFile">Source settings json for logs.</param>
        /// <param name="logFileBasePath">Path to write logs to.</param>
        /// <returns>Configured Logger.</returns>
        public static IServiceCollection ConfigureLogger(
            this IServiceCollection services,
            IEnumerable<(string[], string, LogRetentionType)>? map = null,
            bool userApp = true,
            bool writeToConsole = false,
            string? logFileName = null,
            string? settingsFile = null,
            string? logFileBasePath = null)
        {
            var minLevel = MinimumLevel(new LoggerConfiguration(), Microsoft.Extensions.Logging.LogLevel.Debug);
            var mapSourcePrefixes = map?.SelectMany((m) => m.Item1 ?? Array.Empty<string>()).ToArray() ?? Array.Empty<string>();
            var appName = Log.GetEntryOrExecutingAssemblyName();
            logFileName = logFileName ?? $"{appName}-.log";
            logFileBasePath = logFileBasePath ?? Log.GetLogFolder(userApp);
            var logFile = Path.Combine(logFileBasePath, logFileName);

            try
            {
                Directory.CreateDirectory(logFileBasePath);
            }
            catch (Exception e)
            {
                var error = $"Error creating directory: {logFileBasePath}, Exception: {e.Message}";
                System.Diagnostics.Trace.TraceError(error);
                Console.WriteLine(error);
            }

            if (string.IsNullOrEmpty(settingsFile) || !File.Exists(settingsFile))
            {
                settingsFile = Path.Combine(CommonConstantsBase.DefaultLogsPath, $"Logging.{appName}.json".Replace(".dll.json", ".exe.json"));
            }

            if (!File.Exists(settingsFile))
            {
                settingsFile = Path.Combine(Path.GetDirectoryName(settingsFile), "Logging.Default.json");
            }

            var logLevel = Microsoft.Extensions.Logging.LogLevel.Debug;
            (minLevel, logLevel) = LoadConfigFile(minLevel, settingsFile);
            minLevel = ScopedLogFileMap(
                WriteToConsole(
                    Map(
                        minLevel
                        .Enrich.WithUtcTimestamp()
                        .Enrich.FromLogContext()
                        .Enrich.WithThreadId()
                        .Enrich.WithProcessId()
                        .Enrich.WithProcessName()
                        .Enrich.WithEnvironmentUserName()
                        .Enrich.With<RebrandingStringEnricher>()
                        .Enrich.With<CorrelationIdEnricher>(),
                        map,
                        logFileBasePath,
                        logLevel),
                    Environment.UserInteractive && writeToConsole),
                logLevel,
                logFileBasePath);

            if (logFormatType == 0)
            {
                minLevel.WriteTo.CreateWriteToFile(logFile, LogRetentionType.Default);
            }
            else
            {
                minLevel.WriteToGlobalSink(mapSourcePrefixes, "EvviNo.Hub.Logging.Log.Name", logFile);
            }

            using var tcpClient = new TcpClientWrapper();
            TryWriteToSeqServer(minLevel, tcpClient);
            Serilog.Log.Logger = minLevel.CreateLogger();

            services.AddLogging((builder) => builder.AddSerilog(Serilog.Log.Logger, !Log.StaticLogger));
            return services;
        }

        /// <summary>
        /// Adds the LogFormat setting to the Serilog section of the settings file if it is missing.
        /// </summary>
        /// <param name="settingsFile">Path to settings file.</param>
        private static void AddFormatIfMissing(string settingsFile)
        {
            // Parse JSON into JObject
            var jsonObj = JObject.Parse(File.ReadAllText(settingsFile));

            // Access or create inner Serilog object
            if (jsonObj["Serilog"] is not JObject serilog)
            {
                serilog = new JObject();
                jsonObj["Serilog"] = serilog;
            }

            // Add LogFormat value if missing
            if (serilog["LogFormat"] == null)
            {
                serilog["LogFormat"] = 1;

                File.WriteAllText(settingsFile, jsonObj.ToString());
            }
        }
 
        /// <summary>
        /// Loads configuration from Serilog section in settings file.
        /// </summary>
        /// <param name="loggerConfiguration">Serilog LoggerConfiguration.</param>
        /// <param name="settingsFile">Path to settings file.</param>
        /// <returns>Configured Logger and minimum level to write.</returns>
        public static (LoggerConfiguration, LogLevel) LoadConfigFile(LoggerConfiguration loggerConfiguration, string settingsFile)
        {
            for (int i = 1; i <= 2; i++)
            {
                try
                {
                    if (!File.Exists(settingsFile))
                    {
                        try
                        {
                            File.WriteAllText(settingsFile, Log.DefaultLogSettingsJson);
                        }
                        catch (Exception e)
                        {
                            Trace.TraceError(e.Message);
                            Console.WriteLine(e);
                            return (loggerConfiguration, LogLevel.Debug);
                        }
                    }

                    AddFormatIfMissing(settingsFile);
                    var builder = new ConfigurationBuilder()
                   .AddJsonFile(settingsFile, optional: true, reloadOnChange: true);

                    var configuration = builder.Build();
                    loggerConfiguration = loggerConfiguration.ReadFrom.Configuration(configuration);
                    LoadDebugContext(configuration);
                    var logLevelString = configuration.GetSection("Serilog:MinimumLevel").GetValue<string>("Default") ?? configuration.GetValue<string>("Serilog:MinimumLevel");
                    LogLevel logLevel = Enum.TryParse(logLevelString, out LogEventLevel eventLevel)
                        ? eventLevel switch
                        {
                            LogEventLevel.Verbose => LogLevel.Trace,
                            LogEventLevel.Fatal => LogLevel.Critical,
                            _ => (LogLevel)Enum.Parse(typeof(LogLevel), eventLevel.ToString())
                        }
                        : Log.DefaultLogLevel;
                    logFormatType = int.TryParse(configuration.GetSection("Serilog:LogFormat").Value, out var result) ? result : 0;
                    return (loggerConfiguration, logLevel);
                }
                catch (Exception ex)
                {
                    var error = $"Failed to read logging configuration file: {settingsFile}. Attempts: {i}. Exception: {ex}";
                    Trace.TraceError(error);
                    Console.WriteLine(error);

                    // Delete the file on failure
                    if (File.Exists(settingsFile))
                    {
                        try
                        {
                            File.Delete(settingsFile);
                        }
                        catch (Exception e)
                        {
                            Trace.TraceError(e.Message);
                            Console.WriteLine(e);
                        }
                    }
                    continue;
                }
            }

            return (loggerConfiguration, Microsoft.Extensions.Logging.LogLevel.Debug);
        }

        /// <summary>
        /// Loads debug context from appsettings.
        /// </summary>
        /// <param name="configuration">Configurations from appsettings.</param>
        public static void LoadDebugContext(IConfigurationRoot configuration)
        {
            try
            {
                var wsoSection = configuration.GetSection("EvviNo");
                if (wsoSection is not null)
                {
                    var ipcDebugContextsSection = wsoSection?.GetSection("IpcDebugContexts");

                    var debugContextCollection = ipcDebugContextsSection?.Get<List<DebugContextModes>>();
                    if (debugContextCollection is not null)
                    {
                        foreach (var debugContext in debugContextCollection)
                        {
                            DebugContextValue |= (uint)debugContext;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var error = $"Failed to read logging configuration EvteTo section. Exception: {ex}";
                Trace.TraceError(error);
                Console.WriteLine(error);
            }
        }

        /// <summary>
        /// Configures logger to write to SEQ Server and generates Serilog LoggerConfiguration.
        /// </summary>
        /// <param name="loggerConfiguration">Serilog LoggerConfiguration.</param>
        /// <param name="tcpClient">tcpClient instance to test connection.</param>
        /// <returns>Configured Logger and flag whether SEQ server is configured or not.</returns>
        public static bool TryWriteToSeqServer(LoggerConfiguration loggerConfiguration, ITcpClientWrapper? tcpClient)
        {
            try
            {
                var view = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
                using var localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view);
                using var featureKey = localKey.OpenSubKey(Path.Combine("SOFTWARE\\LANVAREN", "Feature"));
                var valueNames = featureKey?.GetValueNames();
                if (tcpClient == null || valueNames == null || !valueNames.Contains("SeqServerUrl"))
                {
                    return false;
                }

                var seqUrl = (string)featureKey.GetValue("SeqServerUrl");
                seqUrl = seqUrl.StartsWith("http") ? seqUrl : "http://localhost:5341";
                var uri = new Uri(seqUrl);
                var hostname = uri.Host;
                var port = uri.Port;
                tcpClient.Connect(hostname, port);

                // sink is configured only if seq server is running.
                loggerConfiguration.WriteTo.Seq(seqUrl);
                Log.SeqEnabled = true;
                return true;
            }
            catch (Exception e)
            {
                var error = $"Error determining Seq configuration. Ignoring. Exception: {e}";
                Trace.TraceWarning(error);
                Console.WriteLine(error);
            }

            return false;
        }

        /// <summary>
        /// Provides minimum log level.
        /// </summary>
        /// <param name="loggerConfiguration">Serilog LoggerConfiguration.</param>
        /// <param name="logLevel">Default Minimum level.</param>
        /// <returns>Log level.</returns>
        public static LoggerConfiguration MinimumLevel(this LoggerConfiguration loggerConfiguration, LogLevel logLevel)
        {
            switch (logLevel)
            {
                case LogLevel.Trace:
                    return loggerConfiguration.MinimumLevel.Verbose();
                case LogLevel.Debug:
                    return loggerConfiguration.MinimumLevel.Debug();
                case LogLevel.Information:
                    return loggerConfiguration.MinimumLevel.Information();
                case LogLevel.Warning:
                    return loggerConfiguration.MinimumLevel.Warning();
                case LogLevel.Error:
                    return loggerConfiguration.MinimumLevel.Error();
                case LogLevel.Critical:
                case LogLevel.None:
                    return loggerConfiguration.MinimumLevel.Fatal();
            }

            return loggerConfiguration;
        }

        /// <summary>
        /// Configures to write to console based on configured flag.
        /// </summary>
        /// <param name="loggerConfiguration">Serilog LoggerConfiguration.</param>
        /// <param name="shouldWrite">Shouldwrite flag.</param>
        /// <returns>Configured LoggerConfiguration.</returns>
        [ExcludeFromCodeCoverage]
        public static LoggerConfiguration WriteToConsole(this LoggerConfiguration loggerConfiguration, bool shouldWrite)
        {
            if (shouldWrite == false)
            {
                return loggerConfiguration;
            }

            return loggerConfiguration.WriteTo.Console(outputTemplate: "{UtcTimestamp:yyyy-MM-ddTHH:mm:ss.ffff}Z [{ProcessId}:{ThreadId}] [{Level:u3}] {Message:l} {NewLine}{Exception}");
        }

        /// <summary>
        /// Configures Map on logger.
        /// </summary>
        /// <param name="loggerConfiguration">Serilog LoggerConfiguration.</param>
        /// <param name="map">Map for each sub system with sourcePattern and destination file name.</param>
        /// <param name="logFileBasePath">LogFileBasePath.</param>
        /// <param name="logLevel">Minimum log level for subsystem log.</param>
        /// <returns>Configured LoggerConfiguration.</returns>
        public static LoggerConfiguration Map(this LoggerConfiguration loggerConfiguration, IEnumerable<(string[], string, LogRetentionType)>? map, string logFileBasePath, LogLevel logLevel)
        {
            if (map is null)
            {
                return loggerConfiguration;
            }

            Action<string, LoggerSinkConfiguration> sinkMap = (name, wt) =>
            {
                var entry = map.FirstOrDefault(m => m.Item1?.Any(s => name.StartsWith(s)) == true);
                var path = entry.Item2;
                if (path != null)
                {
                    path = Path.Combine(logFileBasePath, (string.IsNullOrEmpty(path) ? $"{name}-.log" : path));
                    if (logFormatType != 0)
                    {
                        wt.CreateWriteToGlobalSink(path, retentionType: LogRetentionType.Long);
                    }
                    else
                    {
                        wt.CreateWriteToFile(path, retentionType: LogRetentionType.Long);
                    }
                }
                else
                {
                    wt.Logger(Serilog.Core.Logger.None, LogEventLevel.Verbose); // to explicitly disable logging for these sources
                }
            };

            var minLevel = Serilog.Extensions.Logging.LevelConvert.ToSerilogLevel(logLevel);
            loggerConfiguration = loggerConfiguration.WriteTo.Map("SourceContext", sinkMap, restrictedToMinimumLevel: minLevel);

            return loggerConfiguration;
        }

        /// <summary>
        /// Configure scoped logging for log context named log file.
        /// </summary>
        /// <param name="loggerConfiguration">Serilog LoggerConfiguration.</param>
        /// <param name="logFileBasePath">Path to write logs in.</param>
        /// <param name="logLevel">LogLevel to write to destination.</param>
        /// <returns>Configured LoggerConfiguration.</returns>
        public static LoggerConfiguration ScopedLogFileMap(this LoggerConfiguration loggerConfiguration, LogLevel logLevel, string? logFileBasePath = null)
        {
            Action<string, LoggerSinkConfiguration> sinkMap = (name, wt) =>
            {
                if (!string.IsNullOrEmpty(name))
                {
                    var path = Path.Combine(logFileBasePath, name + "-.log");
                    if (logFormatType != 0)
                    {
                        wt.CreateWriteToGlobalSink(path, retentionType: LogRetentionType.Long);
                    }
                    else
                    {
                        wt.CreateWriteToFile(path, retentionType: LogRetentionType.Long);
                    }
                }
                else
                {
                    wt.Logger(Serilog.Core.Logger.None, LogEventLevel.Verbose); // to explicitly disable logging for these sources
                }
            };

            var minLevel = Serilog.Extensions.Logging.LevelConvert.ToSerilogLevel(logLevel);
            loggerConfiguration = loggerConfiguration.WriteTo.Map("EvviNo.Hub.Logging.Log.Name", sinkMap, restrictedToMinimumLevel: minLevel);

            return loggerConfiguration;
        }

        /// <summary>
        /// Writes to file.
        /// </summary>
        /// <param name="loggerSinkConfiguration">LoggerSinkConfiguration</param>
        /// <param name="logFile">Log filename.</param>
        /// <param name="retentionType">Retention type - default or long.</param>
        /// <returns>Configured LoggerSinkConfiguration.</returns>
        public static LoggerConfiguration CreateWriteToFile(this LoggerSinkConfiguration loggerSinkConfiguration, string logFile, LogRetentionType retentionType)
        {
            var retainedFileCountLimit = (retentionType == LogRetentionType.Long) ? 28 : 14; // min 2 weeks
            return loggerSinkConfiguration.File(logFile, LogEventLevel.Verbose, outputTemplate: "{UtcTimestamp:yyyy-MM-ddTHH:mm:ss.ffff}Z [{ProcessId,5}:{ThreadId,5}] [{Level:u3}] {Message:l} {Properties:l} {Exception}{NewLine}", fileSizeLimitBytes: (1 << 20) * 1024, shared: true, rollingInterval: RollingInterval.Day, rollOnFileSizeLimit: true, retainedFileCountLimit: retainedFileCountLimit);
        }

        /// <summary>
        /// Writes to file.
        /// </summary>
        /// <param name="loggerSinkConfiguration">LoggerSinkConfiguration</param>
        /// <param name="logFile">Log filename.</param>
        /// <param name="retentionType">Retention type - default or long.</param>
        /// <returns>Configured LoggerSinkConfiguration.</returns>
        private static LoggerConfiguration CreateWriteToGlobalSink(this LoggerSinkConfiguration loggerSinkConfiguration, string logFile, LogRetentionType retentionType)
        {
            var retainedFileCountLimit = (retentionType == LogRetentionType.Long) ? 28 : 14; // min 2 weeks
            return loggerSinkConfiguration.File(LogFormatter, logFile, LogEventLevel.Verbose, fileSizeLimitBytes: (1 << 20) * 1024, shared: true, rollingInterval: RollingInterval.Day, rollOnFileSizeLimit: true, retainedFileCountLimit: retainedFileCountLimit);
        }

        /// <summary>
        /// Configure a sink to ignore logs from given source prefixes while writing all other logs.
        /// Logs with matching source prefix will be written in a different sink which has its own configuration for formatting.
        /// </summary>
        /// <param name="loggerConfiguration">Serilog LoggerConfiguration.</param>
        /// <param name="sourcePrefixes">Source prefixes whose logs should not be written in the global sink.</param>
        /// <param name="scopedProperty">Property whose presence excludes a log from the global sink.</param>
        /// <param name="fallbackPath">Fallback path for logs from unmapped sources to be written in.</param>
        /// <returns>Configured LoggerConfiguration.</returns>
        private static LoggerConfiguration WriteToGlobalSink(this LoggerConfiguration loggerConfiguration, IEnumerable<string> sourcePrefixes, string scopedProperty, string fallbackPath)
        {
            return loggerConfiguration.WriteTo.Logger(cfg => cfg
                .Filter.ByExcluding(le =>
                    (le.Properties.TryGetValue("SourceContext", out var source) && sourcePrefixes.Any(p => source.ToString().Trim('"').StartsWith(p, StringComparison.OrdinalIgnoreCase))) ||
                    (le.Properties.ContainsKey(scopedProperty))
                )
                .WriteTo.CreateWriteToGlobalSink(fallbackPath, retentionType: LogRetentionType.Default)
            );
        }

        #endregion WOA and Console Apps
    }
    
    /// <summary>
    /// Type of log retention.
    /// </summary>
    public enum LogRetentionType
    {
        /// <summary>
        /// Default - 14 days.
        /// </summary>
        Default,

        /// <summary>
        /// Long - 28 days.
        /// </summary>
        Long
    }

    /// <summary>
    /// ITcpClient wrapper. Used for testing.
    /// </summary>
    public interface ITcpClientWrapper : IDisposable
    {
        /// <summary>
        /// Establish tcp connection. Used to test if Seq server is running.
        /// </summary>
        /// <param name="hostname">Hostname usually localhost.</param>
        /// <param name="port">Port.</param>
        void Connect(string hostname, int port);
    }
    /// <summary>
    /// TcpClient wrapper.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TcpClientWrapper : ITcpClientWrapper
    {
        /// <summary>
        /// TcpClient reference.
        /// </summary>
        private readonly System.Net.Sockets.TcpClient tcpClient = new System.Net.Sockets.TcpClient();

        /// <summary>
        /// Connects at hostintPort.
        /// </summary>
        /// <param name="hostname">Hostname.</param>
        /// <param name="port">CommonPort.</param>
        public void Connect(string hostname, int port)
        {
            this.tcpClient.Connect(hostname, port);
        }

        /// <summary>
        /// Disposes tcp client.
        /// </summary>
        public void Dispose()
        {
            tcpClient.Dispose();
        }
    }
}
