/*
 * Entry point of the AWACMClient process. It exits if another instance is running, then builds the
 * dependency container through the plugin resolver and checks the agent's registry value. It then
 * installs the agent proxy as the default web proxy and hands control to
 * DranerioClientHandler.ProcessRequestAsync until it returns. On exit, including errors, the
 * shared cancellation source is cancelled and Serilog is flushed.
 */
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.DRANERIO;
using VELVEREN.Win32.Utilities.DI;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using EvviNo.Hub.Common;
using EvviNo.Hub.Device.Management.WinMock.Extensions;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Sdk.ClientPlatform.MicrosoftPluginResolver;
using EvviNo.Hub.Win32Agent.ClientCommunication;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.DI;
using Serilog;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities;



#pragma warning disable CS0436 // Type conflicts with imported type
namespace VELVEREN.Win32.AWACMClient
{
    public class Program
    {
        /// <summary>
        /// Registered as the process cancellation provider and cancelled in Main's finally block,
        /// so services holding it learn that the process is ending.
        /// </summary>
        private static readonly CancellationWrapper CancellationWrapper = new CancellationWrapper();
        /// <summary>
        /// Stays null until the service provider exists. The unhandled-exception handler uses a
        /// null check because it can fire before then.
        /// </summary>
        private static ILogger<Program> logger = null;

        public static async Task Main(string[] args)
        {
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            // The count includes this process, so more than one means another AWACMClient is
            // already running.
            if(System.Diagnostics.Process.GetProcessesByName("AWACMClient").Length > 1)
            {
                EvviNo.Hub.Logging.Log.Logger.LogInformation("DRANERIO Client is already running.");
                return;
            }
            var pluginResolver = new PluginResolver();
            var services = (IServiceCollection)pluginResolver.GetOrAddServiceCollection(nameof(IAWACMClient));
            services.ConfigureLogger();


            // Registered before RegisterServices so this instance wins over any later TryAdd for
            // the same interface.
            services.TryAddSingleton<IProcessCancellationProvider>(CancellationWrapper);
            RegisterServices(services, pluginResolver);

            await using (var serviceProvider = services.BuildServiceProvider<IAWACMClient>(pluginResolver))
            {
                // Published through a static handle so code outside dependency injection can
                // resolve services from the same container.
                ServiceProviderHandle.ServiceProvider = serviceProvider;

                logger = serviceProvider.GetService<ILoggerFactory>()?.CreateLogger<Program>();
                var dranerioClientHandler = serviceProvider.GetService<DranerioClientHandler>();
                logger.LogAssemblyInfo(args);

                try
                {
                    // Loads and caches settings for the startup log line before the registry check
                    // runs.
                    var settings = await dranerioClientHandler.GetDranerioSettingsAsync().ConfigureAwait(false);
                    logger.LogInformation("DRANERIO Client started. Server Url : {serverUrl} Port {serverPort}", settings.ServerPostUrl, settings.Port);

                    // Without this 64-bit registry value the process stops before any network
                    // setup.
                    if (!serviceProvider.GetService<IRegistryManager>().HasValue("SOFTWARE\\LANVAREN", "awsecureV2", RegistryView.Registry64))
                    {
                        logger.LogWarning("Agent not installed, initialized, or is being uninstalled. Cannot proceed.");
                        return;
                    }

                    IWebProxyAsync awProxy = serviceProvider.GetService<IWebProxyAsync>();
                    await awProxy.InitializeAsync().ConfigureAwait(false);

                    // Setting the default web proxy
                    System.Net.WebRequest.DefaultWebProxy = awProxy;
                    // Blocks here for the rest of the process life; when the loop ends, Main
                    // returns and the finally block runs.
                    await dranerioClientHandler.ProcessRequestAsync().ConfigureAwait(false);

                    return;
                }
                catch (Exception e)
                {
                    logger.LogError(e, "A fatal error occurred durring execution of {processName}", "AWACMClient");
                }
                finally
                {
                    CancellationWrapper.CancellationSource.Cancel();
                    Serilog.Log.CloseAndFlush();
                }
            }
        }

        /// <summary>
        /// This program's services; it talks to the Hub through client communication as its IAWACMClient plugin.
        /// </summary>
        public static IServiceCollection RegisterServices(IServiceCollection services, PluginResolver pluginResolver)
        {
            // TryAdd keeps any IRestClient already registered. The handler is transient, so each
            // resolve gets its own settings cache; Main resolves it once.
            services.TryAddTransient<IRestClient, RestClient>();
            services.AddProvider();
            services.AddWin32UtilitiesMinimum();
            services.AddDeviceManagement();
            services.AddTransient<DranerioClientHandler>();
            return services.AddClientCommunicationToCollection<IAWACMClient>(pluginResolver);
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception MyExObj = e.ExceptionObject as Exception;
            // Logs only the message. A non-Exception object, or a failure before the logger
            // exists, produces a null message or no log at all.
            logger?.LogCritical("CurrentDomain_UnhandledException -- {Message}", MyExObj?.Message);
        }
    }
}
#pragma warning restore CS0436 // Type conflicts with imported type
