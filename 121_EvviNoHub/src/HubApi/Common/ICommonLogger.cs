using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.HubApi.Common
{
    /// <summary>
    /// A plain logger that each host backs with its own log.
    /// </summary>
    public interface ICommonLogger
    {
        void Log(LogLevel logLevel, string logMessage);
    }
}
