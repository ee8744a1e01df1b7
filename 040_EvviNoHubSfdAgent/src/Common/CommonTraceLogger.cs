/*
 * Implements two logger interfaces with one Log method that forwards each message to
 * System.Diagnostics.Trace at information, warning or error level, so the output reaches whatever
 * trace listeners are configured.
 */
using System.Diagnostics;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Common;

namespace EvviNo.Hub.SfdAgent.Common
{
    public class CommonTraceLogger : ICommonLogger, EvviNo.Hub.HubApi.Common.ICommonLogger
    {
        public void Log(LogLevel logLevel, string logMessage)
        {
            // Trace and None are dropped. Debug is logged at information level, Critical at error level.
            switch (logLevel)
            {
                case LogLevel.Debug:
                case LogLevel.Information:
                    Trace.TraceInformation(logMessage);
                    break;
                case LogLevel.Warning:
                    Trace.TraceWarning(logMessage);
                    break;
                case LogLevel.Error:
                case LogLevel.Critical:
                    Trace.TraceError(logMessage);
                    break;
            }
        }
    }
}
