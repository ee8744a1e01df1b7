/*
 * Starts the AWACMClient executable from the agent binary folder as a hidden process when no
 * process of that name is found, and otherwise logs that it is already running. Run is static and
 * resolves its helpers from the shared service provider on each call instead of receiving them
 * through a constructor.
 */
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.DI;
using VELVEREN.Win32.Utilities.GenericHelper;
using EvviNo.Hub.Logging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace EvviNo.WUA.DorriVel.Clients
{
    /// <summary>
    /// EvviNo DRANERIOClient.
    /// </summary>
    public class DRANERIOClient
    {
        private static readonly ILogger<DRANERIOClient> Logger = Log.CreateLogger<DRANERIOClient>();

        /// <summary>
        /// Agent Executor
        /// </summary>
        public static void Run()
        {
            try
            {
                var genericHelper = ServiceProviderHandle.ServiceProvider.GetService<IHelper>();
                var processHelper = ServiceProviderHandle.ServiceProvider.GetService<IProcessHelper>();
                var awacmClientProcesses = processHelper.GetProcessesByName("AWACMClient", true);
                if (awacmClientProcesses?.Length == 0)
                {
                    // The executable is expected directly under the agent binary path, for example
                    // <AgentBinaryPath>\AWACMClient.exe.
                    string dranerioClientCommand = Path.Combine(genericHelper.AgentBinaryPath, "AWACMClient.exe");
                    Logger.LogInformation("Starting DRANERIO client.");
                    genericHelper.StartProcessHidden(dranerioClientCommand, null, false);
                }
                else
                {
                    Logger.LogInformation("DRANERIO client already running.");
                }
            }
            catch (Exception ex)
            {
                // Any failure, including service resolution or the process start, is logged here
                // and not rethrown, so Run returns normally.
                Logger.LogError(ex, nameof(DRANERIOClient));
            }
        }
    }
}
