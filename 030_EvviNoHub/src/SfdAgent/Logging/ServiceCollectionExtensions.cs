/*
 * Builds the process-wide Serilog logger and registers it with dependency injection.
 * ConfigureLogger makes sure a log folder exists, picks a settings file and calls LoadConfigFile.
 * LoadConfigFile writes a default file if none exists, reads the Serilog settings plus the EvviNo
 * and SfdLog sections, and returns the level, retention and size limit. ConfigureLogger then adds
 * enrichers, an optional console sink and a rolling file sink formatted by SfdLogFormatter. It
 * adds a Seq sink only if a TCP connection to the server succeeds, then assigns the result to
 * Serilog.Log.Logger before registering it. The level helpers translate between Microsoft and
 * Serilog levels.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Serilog;
using Serilog.Configuration;
using Serilog.Events;
using Log = EvviNo.Hub.Logging.Log;
using EvviNo.Hub.SfdAgent.Diagnostics;
using Microsoft.Extensions.Configuration.Json;
using Microsoft.Extensions.DependencyModel;
using Serilog.Formatting;

namespace EvviNo.Hub.SfdAgent.Logging
{
    /// <summary>
    /// Dependency injection helper
    /// </summary>
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Add logger to the DI container using Serilog
        /// </summary>
        public static IServiceCollection AddLoggingToCollection(this IServiceCollection services)
        {
            // Registers the current global Serilog logger, so Serilog.Log.Logger should be
            // assigned first; otherwise events go to Serilog's default silent logger. With
            // dispose: true, the provider disposes that logger when the provider itself is
            // disposed.
            services.AddLogging(builder => builder.AddSerilog(Serilog.Log.Logger, dispose: true));
            return services;
        }

        /// <summary>
        /// Configue Serilog
        /// </summary>
        public static (int retentionDays, long fileSize) ConfigureLogger(this IServiceCollection serviceCollection, string logFolderPath,
            string logFileName = null, bool consoleLogging = true, string seqUrl = null, string settingsFile = null)
        {
            // Used below to name the per-assembly settings file.
            var assemblyName = Log.GetEntryOrExecutingAssemblyName();

            try
            {
                // Does nothing for an existing folder. A null path throws and also leads to the
                // fallback.
                Directory.CreateDirectory(logFolderPath);
            }
            catch (Exception ex)
            {
                string msg = "Error creating directory: " + logFolderPath + ", Exception: " + ex.Message;
                Trace.TraceError(msg);
                Console.WriteLine(msg);
                
                //Create a 'Logs' directory directly off the app directory as a fall back
                logFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
                // A failure here is not caught and escapes ConfigureLogger.
                Directory.CreateDirectory(logFolderPath);
            }

            // Without a file name, the entry assembly name plus "-.log" is used, for example
            // Agent-.log, which daily rolling expands with the date.
            var logFilePath = Path.Combine(logFolderPath ?? ".", logFileName ?? (Log.GetEntryOrExecutingAssemblyName() + "-.log"));
            if (consoleLogging)
            {
                Console.WriteLine($"{DateTime.UtcNow:u} - ConfigureLogger - logFilePath: {logFilePath}, exists: {File.Exists(logFilePath)}");
            }

            // Starting level before any settings file is read.
            LogLevel logLevel = Log.DefaultLogLevel;

            LoggerConfiguration loggerConfiguration = MinimumLevel(new LoggerConfiguration(), logLevel);
            if (consoleLogging)
            {
                // Reports whether the session is interactive. The console sink is added below only
                // when both this and consoleLogging are true.
                Console.WriteLine($"{DateTime.UtcNow:u} - ConfigureLogger - Adding console logging: {Environment.UserInteractive}.");
            }

            if (!string.IsNullOrEmpty(seqUrl))
            {
                // Printed whenever a Seq URL is given, even when consoleLogging is false.
                Console.WriteLine($"{DateTime.UtcNow:u} - ConfigureLogger - Adding seq: {seqUrl}");

                // The Seq sink is added by TryWriteToSeqServer once the server is found reachable.
            }

            // A given settings file is used only if it exists. Otherwise the per-assembly file in
            // the log folder is tried, then Logging.Default.json.
            if (string.IsNullOrEmpty(settingsFile) || !File.Exists(settingsFile))
            {
                settingsFile = Path.Combine(logFolderPath, $"Logging.{assemblyName}.json".Replace(".dll.json", ".exe.json"));
            }

            if (!File.Exists(settingsFile))
            {
                // This default file may not exist yet; LoadConfigFile creates it from
                // DefaultLogSettingsJson.
                settingsFile = Path.Combine(logFolderPath, Log.DefaultSettingsFileName);
            }

            // Starting values that the tuple returned by LoadConfigFile overwrites.
            var retentionDays = Log.DefaultRetentionDays;
            long fileSize = Log.DefaultFileSizeLimitBytes;

            (loggerConfiguration, logLevel, retentionDays, fileSize) = LoadConfigFile(loggerConfiguration, settingsFile);
            // The enrichers supply the ThreadId, ProcessId, ProcessName and MachineName properties
            // read by SfdLogFormatter and the console template. The & on two bools evaluates both
            // sides and gives the same result as &&.
            loggerConfiguration = CreateWriteToFile(WriteToConsole(loggerConfiguration
                    .Enrich.FromLogContext()
                    .Enrich.WithThreadId()
                    .Enrich.WithProcessId()
                    .Enrich.WithProcessName()
                    .Enrich.WithMachineName()
                    .Enrich.WithEnvironmentName()
                    .Enrich.WithEnvironmentUserName(),
                Environment.UserInteractive & consoleLogging)
                .WriteTo, logFilePath, retentionDays, fileSize);

            //Check that the Seq server is up and running. If not, just ignore
            using (var tcpClient = new TcpClientWrapper())
            {
                // The Seq sink has to be added before CreateLogger below, because a logger that
                // has already been created takes no further sinks. The probe client is disposed
                // when this block ends.
                TryWriteToSeqServer(seqUrl, loggerConfiguration, tcpClient);

                // Replaces the process-wide Serilog logger, which Log.CreateLogger and
                // AddLoggingToCollection read.
                Serilog.Log.Logger = loggerConfiguration.CreateLogger();

                serviceCollection.AddLogging(builder => builder.AddSerilog(Serilog.Log.Logger, dispose: true));

                // Returns the retention and size that were applied to the file sink.
                return (retentionDays, fileSize);
            }
        }

        /// <summary>
        /// Makes up to two attempts. After a failed read the file is deleted, so the second attempt
        /// writes a fresh default file and reads that instead. If both attempts fail, the
        /// configuration comes back with Debug level and the default limits.
        /// </summary>
        public static (LoggerConfiguration, LogLevel, int, long) LoadConfigFile(LoggerConfiguration loggerConfiguration, string settingsFile)
        {
            for (int tries = 1; tries <= 2; tries++)
            {
                try
                {
                    if (!File.Exists(settingsFile))
                    {
                        try
                        {
                            // Writing the default file can fail, for example in a read-only
                            // folder. Defaults are then returned at once, with no retry.
                            File.WriteAllText(settingsFile, Log.DefaultLogSettingsJson);
                        }
                        catch (Exception ex)
                        {
                            Trace.TraceError("Exception: " + ex?.ToString());
                            Console.WriteLine(ex);

                            //Just log to the default configuration.
                            return (loggerConfiguration, Log.DefaultLogLevel, Log.DefaultRetentionDays, Log.DefaultFileSizeLimitBytes);
                        }
                    }

                    IConfigurationRoot configuration = new ConfigurationBuilder()
                           .AddJsonFile(settingsFile, optional: true, reloadOnChange: true).Build();

                    // Applies the Serilog section, including levels, overrides and any sinks
                    // listed there, on top of the Debug minimum set by the caller.
                    loggerConfiguration = loggerConfiguration.ReadFrom.Configuration(configuration);

                    // Reads the object form Serilog:MinimumLevel:Default first, then the plain
                    // string form Serilog:MinimumLevel. The default file, for example, gives
                    // Debug.
                    var levelSetting = configuration.GetSection("Serilog:MinimumLevel").GetValue<string>("Default") ?? configuration.GetValue<string>("Serilog:MinimumLevel");
                    // The Serilog level name is mapped to a LogLevel. "Verbose" maps to Trace,
                    // "Fatal" to Critical, and a missing or unknown name uses the default level.
                    LogLevel logLevel = System.Enum.TryParse(levelSetting, out LogEventLevel eventLevel)
                        ? eventLevel switch
                        {
                            LogEventLevel.Verbose => LogLevel.Trace,
                            LogEventLevel.Fatal => LogLevel.Critical,
                            _ => (LogLevel)System.Enum.Parse(typeof(LogLevel), eventLevel.ToString())
                        }
                        : Log.DefaultLogLevel;

                    // Runs on every successful read and ORs into a shared value, so bits once set
                    // stay set.
                    LoadDebugContext(configuration);

                    int retentionDays = Log.DefaultRetentionDays;
                    long fileSize = Log.DefaultFileSizeLimitBytes;
                    (retentionDays, fileSize) = LoadHubwLogConfiguration(configuration);

                    return (loggerConfiguration, logLevel, retentionDays, fileSize);
                }
                catch (Exception ex)
                {
                    string msg = $"Failed to read logging configuration file: {settingsFile}. Attempts: {tries}. Exception: {ex}";
                    Trace.TraceError(msg);
                    Console.WriteLine(msg);
                    // Deleting a malformed file makes the next attempt regenerate it from the
                    // defaults, which discards its contents.
                    if (File.Exists(settingsFile))
                    {
                        try
                        {
                            File.Delete(settingsFile);
                        }
                        catch (Exception deleteEx)
                        {
                            Trace.TraceError(deleteEx.Message);
                            Console.WriteLine(deleteEx);
                        }
                    }

                    //Continue and retry configuration
                    continue;
                }
            }

            //Just log to the default configuration.
            return (loggerConfiguration, LogLevel.Debug, Log.DefaultRetentionDays, Log.DefaultFileSizeLimitBytes);
        }

        public static void LoadDebugContext(IConfigurationRoot configuration)
        {
            try
            {
               var section = configuration.GetSection("EvviNo");
               if (section != null)
               {
                    // Each listed mode name is bound to a DebugContextModes value and ORed into
                    // DebugContextValue, so two modes combine both bits. A missing section binds
                    // to null and leaves the value unchanged. Bind errors are traced and ignored.
                    var modes = section.GetSection("IpcDebugContexts")?.Get<List<EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.Utils.DebugContextModes>>();
                    if (modes != null)
                    {
                        foreach (var mode in modes)
                        {
                            EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.Utils.DebugContextValue |= (uint)mode;
                        }
                    }
               }
            }
            catch (Exception ex)
            {
                var msg = $"Failed to read logging configuration EvviNo section. Exception: {ex}";
                Trace.TraceError(msg);
                Console.WriteLine(msg);
            }
        }

        public static (int retentionDays, long fileSize) LoadHubwLogConfiguration(IConfigurationRoot configuration)
        {
            long fileSize = Log.DefaultFileSizeLimitBytes;
            int retentionDays = Log.DefaultRetentionDays;
            try
            {
                var hubwLogSection = configuration.GetSection("SfdLog");
                // Defaults are kept unless the SfdLog section has at least two children. For
                // example, a section holding only RetentionDays: 7 keeps 14 days, while
                // RetentionDays: 7 with any other key gives 7.
                if (hubwLogSection.GetChildren().ToList().Count >= 2)
                {
                    var sizeLimitSection = hubwLogSection.GetSection("FileSizeLimitBytes");
                    if (sizeLimitSection.Value != null)
                    {
                        // A non-numeric value makes Get throw, and the catch keeps whatever was
                        // read so far. For example, a bad size leaves both values at their
                        // defaults, while a bad retention keeps the size already read.
                        fileSize = sizeLimitSection.Get<long>();
                    }

                    var retentionDaysSection = hubwLogSection.GetSection("RetentionDays");
                    if (retentionDaysSection.Value != null)
                    {
                        retentionDays = retentionDaysSection.Get<int>();
                    }
                }
            }
            catch (Exception ex)
            {
                var msg = $"Failed to read logging configuration SfdLog section. Exception: {ex}";
                Trace.TraceError(msg);
                Console.WriteLine(msg);
            }

            return (retentionDays, fileSize);
        }

        public static bool TryWriteToSeqServer(string seqServerUrl, LoggerConfiguration loggerConfiguration, ITcpClientWrapper tcpClient)
        {
            try
            {
                // Returns false for a null client or an empty URL, and also for any exception
                // caught below.
                if (tcpClient is null || string.IsNullOrEmpty(seqServerUrl)) return false;

                if (!seqServerUrl.StartsWith("http"))
                {
                    seqServerUrl = "http://localhost:5341";
                }

                var uri = new Uri(seqServerUrl);
                var hostName = uri.Host;
                var port = uri.Port;

                // Blocks until the connection succeeds or throws. A throw skips the sink. When the
                // URL names no port, the scheme default is used, for example 80 for http.
                tcpClient.Connect(hostName, port);

                // 1024 × 256 = 262144 bytes is the largest event body sent to Seq.
                loggerConfiguration.WriteTo.Seq(seqServerUrl, eventBodyLimitBytes: 1024 * 256);
                Log.SeqEnabled = true;

                return true;
            }
            catch (Exception ex)
            {
                // Catch the exception and ignore it. If the app can't reach the Seq server,
                // it is ok as we can just write to file.

                string msg = $"Error determining Seq configuration. Ignoring. Exception: {ex}";
                Trace.TraceWarning(msg);
                Console.WriteLine(msg);
            }

            return false;
        }

        public static LogEventLevel ToSeriLogLevel(this LogLevel logLevel)
        {
            // Maps level by level; None and unknown values fall back to Debug.
            return logLevel switch
            {
                LogLevel.Trace => LogEventLevel.Verbose,
                LogLevel.Debug => LogEventLevel.Debug,
                LogLevel.Information => LogEventLevel.Information,
                LogLevel.Warning => LogEventLevel.Warning,
                LogLevel.Error => LogEventLevel.Error,
                LogLevel.Critical => LogEventLevel.Fatal,
                _ => LogEventLevel.Debug
            };
        }

        public static LoggerConfiguration MinimumLevel(this LoggerConfiguration loggerConfiguration, LogLevel logLevel)
        {
            // None maps to Fatal, the highest Serilog level. Unknown values return the
            // configuration unchanged.
            return logLevel switch
            {
                LogLevel.Trace => loggerConfiguration.MinimumLevel.Verbose(),
                LogLevel.Debug => loggerConfiguration.MinimumLevel.Debug(),
                LogLevel.Information => loggerConfiguration.MinimumLevel.Information(),
                LogLevel.Warning => loggerConfiguration.MinimumLevel.Warning(),
                LogLevel.Error => loggerConfiguration.MinimumLevel.Error(),
                LogLevel.Critical => loggerConfiguration.MinimumLevel.Fatal(),
                LogLevel.None => loggerConfiguration.MinimumLevel.Fatal(),
                _ => loggerConfiguration
            };
        }

        private static LoggerConfiguration WriteToConsole(this LoggerConfiguration loggerConfiguration, bool shouldWrite)
        {
            // The template's properties come from the enrichers added in ConfigureLogger;
            // Message:l writes string values without quotes.
            string consoleTemplate = "{Timestamp:u} {MachineName} {ProcessName} ({ThreadId}) [{Level:u3}] {Message:l} {Exception}{NewLine}";

            if (!shouldWrite)
            {
                return loggerConfiguration;
            }

            // Verbose here leaves the logger's minimum level as the only filter on what reaches
            // the console.
            return loggerConfiguration.WriteTo.Console(restrictedToMinimumLevel: LogEventLevel.Verbose, outputTemplate: consoleTemplate);
        }

        private static LoggerConfiguration CreateWriteToFile(this LoggerSinkConfiguration loggerSinkConfiguration, string logFile, int retentionDays, long fileSize)
        {
            // The file rolls daily and also whenever it reaches fileSize. retentionDays is passed
            // as retainedFileCountLimit, so it caps how many rolled files are kept rather than
            // their age; with 14 and several size rolls a day, less than 14 days are kept. shared
            // lets other processes write the same file, and buffered false writes each event
            // straight through.
            return loggerSinkConfiguration.File(new SfdLogFormatter(),
                logFile, fileSizeLimitBytes: fileSize,
                shared: true, buffered: false, retainedFileCountLimit: retentionDays,
                rollingInterval: RollingInterval.Day, rollOnFileSizeLimit: true);
        }
    }
}
