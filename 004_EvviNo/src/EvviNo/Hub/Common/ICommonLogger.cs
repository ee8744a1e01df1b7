using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Common
{
    /// <summary>
    ///     Common logger interface
    /// </summary>
    public interface ICommonLogger
    {
        /// <summary>
        ///     Logs the specified log level.
        /// </summary>
        /// <param name="logLevel">The log level.</param>
        /// <param name="logMessage">The log message.</param>
        void Log(LogLevel logLevel, string logMessage);
    }
}
