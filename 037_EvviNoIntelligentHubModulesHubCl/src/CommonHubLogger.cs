/*
 * Adapts the ICommonLogger interface to the shared Microsoft.Extensions.Logging logger in
 * Utils.Logger by mapping each supported level to the matching level-specific call.
 */
using Microsoft.Extensions.Logging;
using EvviNo.Hub.HubApi.Common;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;

namespace EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.DI
{
    public class CommonHubLogger : ICommonLogger
    {
        public void Log(LogLevel logLevel, string logMessage)
        {
            // Only Debug, Information, Warning, Error and Critical are forwarded; Trace and None
            // are dropped silently, and nothing is logged while Utils.Logger is null.
            switch (logLevel)
            {
                case LogLevel.Debug:
                    // The message is passed as an argument to a fixed "{logMessage}" template
                    // rather than used as the template itself, so braces inside the text are not
                    // parsed as placeholders.
                    Utils.Logger?.LogDebug("{logMessage}", logMessage);
                    break;
                case LogLevel.Information:
                    Utils.Logger?.LogInformation("{logMessage}", logMessage);
                    break;
                case LogLevel.Warning:
                    Utils.Logger?.LogWarning("{logMessage}", logMessage);
                    break;
                case LogLevel.Error:
                    Utils.Logger?.LogError("{logMessage}", logMessage);
                    break;
                case LogLevel.Critical:
                    Utils.Logger?.LogCritical("{logMessage}", logMessage);
                    break;
            }

        }
    }
}
