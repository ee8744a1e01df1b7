/*
 * Turns a LoggingConfiguration into the global NLog configuration and keeps that configuration and
 * its message delimiter in static fields for later reads. Initialize adds one catch-all rule for
 * each flag set in LoggerType, and wraps each target in an asynchronous wrapper. File targets take
 * their path from NormalizeFilePath and use either the JSON layout or a text layout. The getters
 * return whatever the last Initialize call stored, and null before the first call, so Initialize
 * must run before any logger reads them.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Security;
using System.Text.RegularExpressions;
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;
using NLog.Targets.Wrappers;
using LogLevel = NLog.LogLevel;

namespace LanvaRen.UEM.Logging;

[ExcludeFromCodeCoverage]
internal static class ConfigurationManager
{
    /// <summary>
    /// Matches the shortest run from one percent sign to the next, such as %UNSET%. A match that
    /// takes longer than five seconds makes Replace throw RegexMatchTimeoutException.
    /// </summary>
    private static readonly Regex EnvVariableRegex = new Regex("%(.*?)%", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace, matchTimeout: TimeSpan.FromSeconds(5));

    /// <summary>
    /// UemLogger reads this on each log call to cut message templates. It is null until Initialize
    /// runs.
    /// </summary>
    private static string messageDelimiter;

    /// <summary>
    /// The last configuration passed to Initialize. UemLogger checks its LoggerType to decide
    /// whether to turn property values into strings.
    /// </summary>
    private static LoggingConfiguration loggingConfig;

    /// <summary>
    /// Each rule matches every logger name at Trace and above, so NLog itself drops nothing by
    /// level. The delimiter and configuration are stored before LogManager.Configuration is
    /// assigned. That assignment makes the new targets live and replaces any earlier NLog
    /// configuration.
    /// </summary>
    internal static void Initialize(LoggingConfiguration loggingConfiguration)
    {
        var nLogConfiguration = new NLog.Config.LoggingConfiguration();

        if (loggingConfiguration.LoggerType.HasFlag(LoggerTypes.Console))
        {
            var consoleTarget = GetConsoleTarget();
            var consoleLoggingRule = new LoggingRule("*", LogLevel.Trace, new AsyncTargetWrapper(consoleTarget));

            nLogConfiguration.LoggingRules.Add(consoleLoggingRule);
        }

        if (loggingConfiguration.LoggerType.HasFlag(LoggerTypes.File))
        {
            var fileTarget = GetFileTarget(loggingConfiguration);
            var fileLoggingRule = new LoggingRule("*", LogLevel.Trace, new AsyncTargetWrapper(fileTarget));

            nLogConfiguration.LoggingRules.Add(fileLoggingRule);
        }

        // Console, File and FilePlainText are checked independently. File and FilePlainText build
        // the same kind of target and differ only in layout.
        if (loggingConfiguration.LoggerType.HasFlag(LoggerTypes.FilePlainText))
        {
            var fileTarget = GetFileTarget(loggingConfiguration, usePlainText: true);
            var fileLoggingRule = new LoggingRule("*", LogLevel.Trace, new AsyncTargetWrapper(fileTarget));

            nLogConfiguration.LoggingRules.Add(fileLoggingRule);
        }

        messageDelimiter = loggingConfiguration.MessageDelimiter;
        loggingConfig = loggingConfiguration;

        LogManager.Configuration = nLogConfiguration;
    }

    internal static string GetMessageDelimiter()
    {
        return messageDelimiter;
    }

    internal static LoggingConfiguration GetLoggingConfig()
    {
        return loggingConfig;
    }

    private static FileTarget GetFileTarget(LoggingConfiguration loggingConfiguration, bool usePlainText = false)
    {
        // A null or empty configured Layout falls back to the same text layout that
        // LoggingConfiguration uses as its default.
        string plainTextLayout = (string.IsNullOrEmpty(loggingConfiguration.Layout) ? "${longdate:universalTime=true} ${machinename} [${level:uppercase=true:padding=3}] ${logger} ${message} ${exception:format=ToString,StackTrace} ${all-event-properties}" : loggingConfiguration.Layout);
        // The JSON layout is cast to Layout so that both branches of the conditional have one
        // type. The string branch then converts implicitly to a Layout.
        var layout = usePlainText ? plainTextLayout : (Layout)GetJsonLayout();
        var logPath = loggingConfiguration.LogPath;

        // Fall back to a default filename if the configured path is empty.
        if (string.IsNullOrEmpty(logPath))
        {
            logPath = "LanvaRen.UEM.Logging.log";
        }

        // The default file name is passed again so that a path resolving to a bare directory still
        // gets a file name.
        var originalFile = new FileInfo(NormalizeFilePath(logPath, "LanvaRen.UEM.Logging.log"));
        // ArchiveAboveSize is in bytes, while LogFileRollSize is in kilobytes, so the default 20 *
        // 1024 gives 20,971,520 bytes. Archives go to an Archive folder beside the log, with
        // NLog's archive number in front of the name: C:\logs\app.log archives as
        // C:\logs\Archive\{#}.app.log.
        var fileTarget = new FileTarget
        {
            Name = "FileTarget",
            FileName = (Layout)originalFile.FullName,
            Layout = layout,
            ArchiveAboveSize = loggingConfiguration.LogFileRollSize * 1024,
            MaxArchiveFiles = loggingConfiguration.MaxArchivedFiles,
            ArchiveFileName = (Layout)Path.Combine(originalFile.DirectoryName,
                "Archive",
                "{#}." + originalFile.Name)
        };

        return fileTarget;
    }

    /// <summary>
    /// Console output always uses JSON. The configured text Layout is used only by the
    /// FilePlainText target.
    /// </summary>
    private static ConsoleTarget GetConsoleTarget()
    {
        var jsonLayout = GetJsonLayout();

        return new ConsoleTarget
        {
            Name = "ConsoleTarget",
            Layout = jsonLayout,
            WriteBuffer = true
        };
    }

    /// <summary>
    /// Each event becomes one JSON object with fixed fields plus all event properties. The message
    /// uses the raw template, so placeholders are written unrendered and their values appear as
    /// separate properties.
    /// </summary>
    private static JsonLayout GetJsonLayout()
    {

        var jsonLayout = new JsonLayout
        {
            IncludeEventProperties = true,
            Attributes =
            {
                new JsonAttribute("date_time", "${longdate:universalTime=True}"),
                new JsonAttribute("machine_name", "${machinename}"),
                new JsonAttribute("level", "${uppercase:${level}}"),
                new JsonAttribute("logger", "${logger}"),
                new JsonAttribute("message", "${message:raw=true}")
            }
        };

        // Encode = false embeds the nested object as JSON rather than as an escaped string.
        // IncludeEmptyValue = false drops the exception attribute whenever it renders empty.
        var exceptionAttribute = new JsonAttribute("exception", new JsonLayout
        {
            Attributes =
            {
                new JsonAttribute("Type", "${exception:format=Type}"),
                new JsonAttribute("Message", "${exception:format=Message}"),
                new JsonAttribute("StackTrace", "${exception:format=StackTrace}"),
                new JsonAttribute("Data", "${exception:format=Data:encode=json}")
            }
        })
        {
            Encode = false,
            IncludeEmptyValue = false
        };

        jsonLayout.Attributes.Add(exceptionAttribute);

        return jsonLayout;
    }

    /// <summary>
    /// The steps run in this order: expand variables, strip leftover %...% tokens, supply a file
    /// name, then anchor and resolve the path. For example, %UNSET_VAR%app.log stays unexpanded,
    /// loses the token to become app.log, and ends up as app.log under the application base
    /// directory.
    /// </summary>
    private static string NormalizeFilePath(string fileName, string defaultFileName)
    {
        try
        {
            // Resolve environment variables inside the path.
            fileName = Environment.ExpandEnvironmentVariables(fileName);
        }
        catch (SecurityException)
        {
            // If reading environment variables is denied, only the file-name part is kept, so the
            // log lands under the base directory.
            fileName = Path.GetFileName(fileName);
        }

        // Remove any remaining invalid %xyz% tokens.
        string cleanedFileName = EnvVariableRegex.Replace(fileName, string.Empty).Trim();

        // Fall back to a default filename if the resolved path has no filename component.
        if (Path.GetFileName(cleanedFileName) == string.Empty)
        {
            // A path ending in a separator, such as C:\logs\, has no file name. The whole path is
            // then replaced by the default name and the directory is dropped, so the file resolves
            // under the base directory.
            cleanedFileName = defaultFileName ?? "LanvaRen.UEM.Logging.log";
        }

        // UNC share – leave as-is.
        if (cleanedFileName.StartsWith(@"\\"))
        {
            // UNC paths skip base-directory anchoring, full-path resolution and directory
            // creation.
            return cleanedFileName;
        }

        // Relative path → anchor to application base directory.
        string resolvedFileName = cleanedFileName;
        if (!Path.IsPathRooted(resolvedFileName))
        {
            resolvedFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, resolvedFileName);
        }

        // GetFullPath collapses . and .. segments, so ..\logs\app.log ends up beside the base
        // directory rather than inside it.
        resolvedFileName = Path.GetFullPath(resolvedFileName);

        // Best-effort: pre-create the target directory so the first write doesn't
        // fail with DirectoryNotFoundException.
        string directory = Path.GetDirectoryName(resolvedFileName);
        if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
        {
            try
            {
                // CreateDirectory also creates every missing parent directory.
                Directory.CreateDirectory(directory);
            }
            catch
            {
                // If we cannot create the requested directory, fall back to the
                // base directory rather than handing NLog a path that will fail
                // with a DirectoryNotFoundException.
                resolvedFileName = Path.Combine(
                    AppDomain.CurrentDomain.BaseDirectory,
                    Path.GetFileName(resolvedFileName));
            }
        }

        return resolvedFileName;
    }
}
