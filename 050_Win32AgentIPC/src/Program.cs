/*
 * Runs a single command, named by the first argument, in a short-lived helper process. Main
 * registers services through the plugin resolver and rejects an empty argument list. It then
 * builds the provider, publishes it on ServiceProviderHandle and stops unless a registry value
 * shows the agent is installed. Next it sets up the proxy and dispatches to BitLocker enforcement,
 * saving the sensor URLs, or a file-execution job over a named pipe; an unrecognised command does
 * nothing. The shared CancellationWrapper is cancelled when the dispatch block ends.
 */
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.AppManagerBusiness.DI;
using VELVEREN.Win32.Utilities.DI;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Agent.Entity.Ipc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System.Net;
using EvviNo.Hub.Common;
using EvviNo.Hub.Device.Management.WinMock.Extensions;
using EvviNo.Hub.Sdk.ClientPlatform.MicrosoftPluginResolver;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Win32Agent.AppXBusiness.DI;
using EvviNo.Hub.Win32Agent.CbLauncherIntegration.Settings;
using EvviNo.Hub.Win32Agent.ClientCommunication;
using EvviNo.Hub.Win32Agent.DI;
using Win32AgentIPC.ProvisionFileExecution;
using VELVEREN.Win32.Utilities.GenericHelper;
using Win32AgentIPC.CarbonBlackSensor;

namespace Win32AgentIPC
{
    public class Program
    {
        /// <summary>
        /// A single static instance, so cancelling it in Main reaches any service that was handed
        /// this same object as IProcessCancellationProvider.
        /// </summary>
        private static readonly CancellationWrapper CancellationWrapper = new CancellationWrapper();
        private static ILogger<Program> logger = null;

        /// <summary>
        /// Steps taken by this process:
        /// 1) Register services in this process and create scopes
        /// 
        /// 1.1) Validate we have arguments presented to this process
        /// 2) Check the agent is installed and run the command named by the first argument
        /// </summary>

        [STAThread]
        internal static async Task Main(string[] args)
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            #region Step 1 - collect service references
            var pluginResolver = new PluginResolver();
            var services = (IServiceCollection)pluginResolver.GetOrAddServiceCollection(nameof(IWin32AgentIPC));
            services.ConfigureLogger(writeToConsole: true);
            logger = Log.CreateLogger<Program>();
            Log.LogAssemblyInfo(logger, args);

            // TryAdd keeps any IProcessCancellationProvider already registered; only when none
            // exists does the container hand out this static wrapper.
            services.TryAddSingleton<IProcessCancellationProvider>(CancellationWrapper);
            RegisterServices(services, pluginResolver);


            #endregion

            #region Step 1.1

            // Checked after logging is configured, so the assembly info and this error are still
            // logged, but before the provider is built, so nothing is resolved on this path.
            if (args == null || args.Length == 0)
            {
                logger.LogError("No arguments provided");
                return;
            }

            #endregion

            #region Step 2
            // await using disposes the provider asynchronously when the block ends, including
            // through each early return below.
            await using (var sp = services.BuildServiceProvider<IWin32AgentIPC>(pluginResolver))
            {
                // Must be set before dispatch: ProcessCbSensorUrlSettings resolves its settings
                // service through this static handle, not through its constructor.
                ServiceProviderHandle.ServiceProvider = sp;

                var regManager = sp.GetService<IRegistryManager>();
                bool isAgentInstalled = regManager.HasValue(@"SOFTWARE\LANVAREN", "awsecureV2", RegistryView.Registry64);
                if (!isAgentInstalled)
                {
                    logger.LogWarning("Agent not installed, initialized, or is being uninstalled. Cannot proceed.");
                    return;
                }
                var awProxy = sp.GetService<IWebProxyAsync>();
                // Initialised before it becomes the default proxy, so WebRequest-based calls made
                // by any command go through it.
                await awProxy.InitializeAsync().ConfigureAwait(false);
                WebRequest.DefaultWebProxy = awProxy;

                try
                {
                    // A case-sensitive ordinal comparison, unlike the two commands below, so
                    // "bitlockertrigger" matches nothing.
                    if (args[0].Equals("BitlockerTrigger"))
                    {
                        logger.LogInformation("Real Time Bitlocker Enforcement has been triggered");
                        await sp.GetRequiredService<IHelper>().InitiateBitlockerEnforcementAsync().ConfigureAwait(false);
                        return;
                    }
                    if (args[0].Equals("UpdateCbSensorURL", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The command needs two values after its name: the sensor installer URL,
                        // then the configuration URL.
                        if (args.Length < 3)
                        {
                            logger.LogError("Not enough args provided to SaveCbSensorURLSettings.");
                            return;
                        }
                        logger.LogInformation("Update CbSensorURL has been triggered.");
                        string cbsensorURL = args[1].Trim();
                        string cbsensorConfigURL = args[2].Trim();
                        // Values are trimmed first, so an argument of only spaces counts as empty
                        // and nothing is saved; either return still leaves through finally.
                        if (!string.IsNullOrEmpty(cbsensorURL) && !string.IsNullOrEmpty(cbsensorConfigURL))
                        {
                            await sp.GetRequiredService<ProcessCbSensorUrlSettings>().SaveCbSensorURLSettingsAsync(cbsensorURL, cbsensorConfigURL).ConfigureAwait(false);
                            return;
                        }
                        else
                            logger.LogInformation("Both CbSensorMSIURL and CbSensorConfigURL are required to update.");
                        return;
                    }
                    else if (args[0].Equals(IpcTypes.FileExecution.ToString(),StringComparison.OrdinalIgnoreCase))
                    {
                        if (args.Length < 2)
                        {
                            logger.LogError("Pipe name argument missing.");
                            return;
                        }
                        string userContext = sp.GetService<IHelper>().IsUserContext ? "User" : "System";
                        logger.LogInformation("Executing {command} in {context} context. pipe: {pipe}", args[0], userContext, args[1]);
                        // Awaited to completion, so the cancellation in finally happens only after
                        // ExecuteAsync returns.
                        await sp.GetRequiredService<ExecuteProvisionJobs>().ExecuteAsync(args[1]).ConfigureAwait(false);
                    }
                }
                catch (Exception e)
                {
                    logger.LogError(e, "Unhandled exception.");
                }
                finally
                {
                    // Runs on every path inside try, including the returns and caught exceptions,
                    // cancelling the shared source once the command is over.
                    CancellationWrapper.CancellationSource.Cancel();
                }
            }
            #endregion        
        }

        /// <summary>
        /// This program's services, with the CbLauncher settings; it talks to the Hub through client communication as
        /// its IWin32AgentIPC plugin.
        /// </summary>
        public static IServiceCollection RegisterServices(IServiceCollection services, PluginResolver pluginResolver)
        {
            services.AddProvider();
            services.AddCommonWin32Utilities();
            services.AddDeviceManagement();
            services.AddFileExecutionHandlers();
            // Both command handlers are transient and are resolved by Main with
            // GetRequiredService; the client-communication registration is added last and its
            // result is returned.
            services.AddTransient<ExecuteProvisionJobs>();
            services.AddTransient<ProcessCbSensorUrlSettings>();
            services.AddCbLauncherIntegration();
            return services.AddClientCommunicationToCollection<IWin32AgentIPC>(pluginResolver);
        }

        /// <summary>
        /// Logs only the message at critical level; if ExceptionObject is not an Exception the
        /// message is null, and before Main creates the logger nothing is written.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception exceptionObject = e.ExceptionObject as Exception;
            logger?.LogCritical("CurrentDomain_UnhandledException -- {message}", exceptionObject?.Message);
        }
    }
}
