using System;
using Intel.Ccs.Client.Abstractions;
using MsLogLevel = Microsoft.Extensions.Logging.LogLevel;

namespace EvviNo.Hub.Win32Agent.IntelCloudIntegration
{
    /// <summary>
    /// Hands the Intel client library's log messages to the agent's logger (the two log levels share their values).
    /// </summary>
    internal sealed class IntelClientLogger : ILogger
    {
        private readonly Microsoft.Extensions.Logging.ILogger logger;

        public IntelClientLogger(Microsoft.Extensions.Logging.ILogger logger)
        {
            this.logger = logger;
        }

        public void LogMessage(LogLevel severity, string message, DateTime timestamp, string source = null)
        {
            Microsoft.Extensions.Logging.LoggerExtensions.Log(this.logger, (MsLogLevel)severity, "{Source} {Timestamp}: {Message}", source, timestamp, message);
        }

        public void LogMessage(LogLevel severity, string message, string source = null)
        {
            Microsoft.Extensions.Logging.LoggerExtensions.Log(this.logger, (MsLogLevel)severity, "{Source}: {Message}", source, message);
        }

        public void LogException(string message, Exception ex, string source = null)
        {
            Microsoft.Extensions.Logging.LoggerExtensions.LogError(this.logger, ex, "{Source}: {Message}", source, message);
        }
    }
}
