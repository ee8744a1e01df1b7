/*
 * Forwards client-settings requests to a single ClientSetup instance, built when the type is first
 * used. That instance is wired to an IpcHelperLite over a ProtectedDataWrapper, with loggers
 * derived from a shared CommonTraceLogger.
 */
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi;
using EvviNo.Hub.HubApi.Common;
using EvviNo.Hub.HubApi.Common.Logger;
using EvviNo.Hub.SfdAgent.Common;

namespace EvviNo.Hub.SfdAgent.Hub
{
    public static class HubSettings
    {
        private static readonly ICommonLogger Logger = new CommonTraceLogger();

        private static readonly IProtectedDataWrapper ProtectedDataWrapper = new ProtectedDataWrapper();

        private static readonly IClientSetup ClientSetup = new ClientSetup(new IpcHelperLite(ProtectedDataWrapper, Logger.ToILogger<IpcHelperLite>()), Logger.ToILogger<ClientSetup>())
        {
            // Set once here at construction and not changed anywhere else in this class.
            VerifyWin32AgentRunning = false,
        };

        public static Task<bool> RequestSettingsAsync(ClientSettingsRequest settingsRequest, CancellationToken cancellation)
        {
            return ClientSetup.RequestSettingsAsync(settingsRequest, cancellation);
        }
    }
}
