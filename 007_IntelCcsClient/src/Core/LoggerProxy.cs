/*
 * Wraps another logger and drops messages below the level set in LogOptions, forwarding the rest
 * unchanged. Every public method runs ShouldLog before delegating to the inner logger.
 */
using System;
using Intel.Ccs.Client.Abstractions;
using LogLevel = Intel.Ccs.Client.Abstractions.LogLevel;

namespace Intel.Ccs.Client.Core
{
    internal class LoggerProxy : ILogger
    {
        private readonly ILogger _logger;
        private readonly LogOptions _options;
        public LoggerProxy(ILogger logger, LogOptions options)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _options = options ?? throw new ArgumentNullException(nameof(options));
        }

        /// <inheritdoc />
        public void LogMessage(LogLevel severity, string message, DateTime timestamp,
            string source = null)
        {
            if (!ShouldLog(severity))
            {
                return;
            }

            _logger.LogMessage(severity, message, timestamp, source);
        }

        /// <inheritdoc />
        public void LogMessage(LogLevel severity, string message, string source = null)
        {
            if (!ShouldLog(severity))
            {
                return;
            }

            _logger.LogMessage(severity, message, source);
        }

        /// <inheritdoc />
        public void LogException(string message, Exception ex, string source = null)
        {
            // LogException has no level parameter, so it is filtered as if it were an Error
            // message.
            if (!ShouldLog(LogLevel.Error))
            {
                return;
            }

            _logger.LogException(message, ex, source);
        }

        /// <summary>
        /// The configured level is read from the options on each call rather than captured in the
        /// constructor. None on either side suppresses output. Otherwise a message passes when its
        /// level is not lower than the configured one, using the enum's own ordering.
        /// </summary>
        private bool ShouldLog(LogLevel targetLogLevel)
        {
            var logLevel = _options.LogLevel;

            if (logLevel == LogLevel.None)
            {
                return false;
            }

            if (targetLogLevel == LogLevel.None)
            {
                return false;
            }

            return targetLogLevel >= logLevel;
        }
    }
}
