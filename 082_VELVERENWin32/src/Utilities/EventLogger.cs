namespace VELVEREN.Win32.Utilities
{
    using System.Diagnostics;
    using System.Globalization;
    using System;

    /// <summary>
    /// Wrapper around Windows EventLog
    /// </summary>
    public static class EventLogger
    {
        private static readonly object LockObject = new object();

        private const int MaxEventLogEntryLength = 30000;

        /// <summary>
        /// Gets the <see cref="Source"/> Source name for LanvaRen Agent logs
        /// </summary>
        public static string Source => "LanvaRen Agent";

        /// <summary>
        /// Gets the Log Name for the EventLogger
        /// </summary>
        public static string LogName => "Application";

        /// <summary>
        /// Logs a debug error to windows event viewer.
        /// </summary>
        /// <param name="message">Log Message</param>
        /// <param name="debugLoggingEnabled">Indicates whether debug logging is enabled.</param>
        public static void LogDebug(string message, bool debugLoggingEnabled)
        {
            if (!debugLoggingEnabled)
            {
                return;
            }

            Log(message, EventLogEntryType.Information, Source);
        }

        /// <summary>
        /// Logs a debug information to windows event viewer.
        /// </summary>
        /// <param name="message">Log Message</param>
        /// <param name="source">The Event Log Source</param>
        public static void LogInformation(string message, string source = "")
        {
            if (string.IsNullOrEmpty(source))
            {
                source = Source;
            }

            Log(message, EventLogEntryType.Information, source);
        }

        /// <summary>
        /// Logs a debug warning to windows event viewer.
        /// </summary>
        /// <param name="message">Log Message</param>
        public static void LogWarning(string message)
        {
            Log(message, EventLogEntryType.Warning, Source);
        }

        /// <summary>
        /// Logs an exception in windows event viewer.
        /// </summary>
        /// <param name="ex">Exception Object</param>
        public static void LogException(Exception ex)
        {
            if (ex == null)
            {
                throw new ArgumentNullException(nameof(ex));
            }

            if (Environment.UserInteractive)
            {
                Console.WriteLine(ex.ToString());
            }

            Log(ex.ToString(), EventLogEntryType.Error, Source);
        }

        /// <summary>
        /// Logs an error in windows event viewer.
        /// </summary>
        /// <param name="message">Log Message</param>
        public static void LogError(string message)
        {
            Log(message, EventLogEntryType.Error, Source);
        }

        private static void Log(string message, EventLogEntryType entryType, string source)
        {
            EventLog evtLog = null;
            try
            {
                lock (LockObject)
                {
                    if (!EventLog.SourceExists(source))
                    {
                        EventLog.CreateEventSource(new EventSourceCreationData(source, LogName));
                    }
                }

                evtLog = new EventLog(LogName, ".", source);
                string sizeEnsuredMessage = EnsureLogMessageLimit(message);
                evtLog.WriteEntry(sizeEnsuredMessage, entryType);
                if (Environment.UserInteractive)
                {
                    Console.WriteLine(message);
                }
            }
            catch (Exception ex)
            {
                if (Environment.UserInteractive)
                {
                    Console.WriteLine(ex.Message);
                }
            }
            finally
            {
                evtLog?.Dispose();
            }
        }

        /// <summary>
        /// Ensures the maximum number characters in a log message is not exceeded.
        /// </summary>
        /// <param name="logMessage">The message to log.</param>
        /// <returns>The log message.</returns>
        private static string EnsureLogMessageLimit(string logMessage)
        {
            if (logMessage.Length > MaxEventLogEntryLength)
            {
                var extraMessage = string.Format(CultureInfo.CurrentCulture, "... | Log Message Truncated [ Limit: {0} ]", MaxEventLogEntryLength);
                logMessage = logMessage.Substring(0, MaxEventLogEntryLength - extraMessage.Length);
                logMessage = string.Format(CultureInfo.CurrentCulture, "{0}{1}", logMessage, extraMessage);
            }

            return logMessage;
        }
    }
}
