using VELVEREN.Win32.TaskScheduler.Logging;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.DI;
using VELVEREN.Win32.Utilities.Wrapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Serilog;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Sdk.ClientPlatform.MicrosoftPluginResolver;
using EvviNo.Hub.Service.Win.Startup;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Win32Agent.Common;
using Microsoft.Extensions.Hosting.WindowsServices;
using VELVEREN.Win32.TaskScheduler.DI;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace EvviNo.Hub.Service.Win
{
    /// <summary>
    ///     Extension Methods for <see cref="IHostBuilder" />
    /// </summary>
    public static class HostBuilderExtensions
    {
        /// <summary>
        ///     Configure Service provider and start background service
        /// </summary>
        /// <typeparam name="TImplementation"></typeparam>
        /// <param name="hostBuilder"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public static Task RunAsServiceAsync<TImplementation>(this IHostBuilder hostBuilder,
            CancellationToken cancellationToken = default) where TImplementation : class
        {
            IHost host = hostBuilder
                .UseServiceBaseLifetime(typeof(TImplementation))
                .Build();

            return host.RunAsync(cancellationToken);
        }

        private static IHostBuilder UseServiceBaseLifetime(this IHostBuilder hostBuilder, Type hostLifetime) =>
            hostBuilder.ConfigureServices((hostContext, services) =>
            {
                services.Add(ServiceDescriptor.Singleton(typeof(IHostLifetime), hostLifetime));
            });
    }

    /// <summary>
    ///     Windows service
    /// </summary>
    internal class Program
    {
        /// <summary>
        ///     Windows Service Main handler
        /// </summary>
        /// <param name="args">Service arguments</param>
        internal static async Task Main(string[] args)
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            try
            {
                IHostBuilder hostBuilder = new HostBuilder()
                    .ConfigureServices((hostContext, services) =>
                    {
                        services.AddSingleton<WinService>();
                        services.AddHostedService(sp => sp.GetService<WinService>());
                    });

                if (Environment.UserInteractive)
                {
                    await hostBuilder.RunConsoleAsync().ConfigureAwait(false);
                }
                else
                {
                    await hostBuilder.RunAsServiceAsync<WinService>().ConfigureAwait(false);
                }
            }
            catch (TaskCanceledException)
            {
                /* Do nothing*/
            }
            catch (Exception ex)
            {
                EventLogger.LogError("EvviNo Intelligent Hub failed during Service setup " + ex);
            }
            finally
            {
                // Flush and close the Serilog as per Serilog documentation
                Serilog.Log.CloseAndFlush();
            }
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var exception = e.ExceptionObject as Exception;
            EventLogger.LogError("CurrentDomain_UnhandledException -- " + exception?.Message);
        }
    }

    /// <summary>
    ///     Windows service
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class WinService : WindowsServiceLifetime, IHostedService
    {
        private IServiceWrapper serviceWrapper;

        /// <summary>
        ///     Constructor WinService
        /// </summary>
        /// <param name="environment"></param>
        /// <param name="applicationLifetime"></param>
        /// <param name="loggerFactory"></param>
        /// <param name="optionsAccessor"></param>
        public WinService(IHostEnvironment environment, IHostApplicationLifetime applicationLifetime,
            Microsoft.Extensions.Logging.ILoggerFactory loggerFactory, IOptions<HostOptions> optionsAccessor) : base(environment, applicationLifetime, loggerFactory, optionsAccessor)
            => SetServiceProperties();

        /// <summary>
        ///     Constructor WinService
        /// </summary>
        /// <param name="environment"></param>
        /// <param name="applicationLifetime"></param>
        /// <param name="loggerFactory"></param>
        /// <param name="optionsAccessor"></param>
        /// <param name="windowsServiceOptionsAccessor"></param>
        public WinService(IHostEnvironment environment, IHostApplicationLifetime applicationLifetime,
            Microsoft.Extensions.Logging.ILoggerFactory loggerFactory, IOptions<HostOptions> optionsAccessor, IOptions<WindowsServiceLifetimeOptions> windowsServiceOptionsAccessor) : base(environment, applicationLifetime, loggerFactory, optionsAccessor, windowsServiceOptionsAccessor)
            => SetServiceProperties();

        /// <summary>
        /// StartAsync - windownsService Window service implementation for start
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task StartAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Make sure the service get started first and get start time out event.
                Task.Run(StartBusiness, cancellationToken).Forget();
            }
            catch (Exception ex)
            {
                EventLogger.LogError($"Failed while starting up service : {ex}");
            }
            return Task.CompletedTask;
        }

        /// <summary>
        ///     Start service event handler in base class
        /// </summary>
        /// <param name="args"></param>
        protected override void OnStart(string[] args)
        {
            try
            {
                base.RequestAdditionalTime((int)TimeSpan.FromMinutes(2).TotalMilliseconds);
            }
            catch (NotImplementedException)
            {
                /* Mono's service host has no start wait hint: the service starts without it */
            }
            StartAsync(CancellationToken.None).Forget();
        }

        /// <summary>
        ///     Stop service event handler in base class
        /// </summary>
        protected override void OnStop()
        {
            try
            {
                if (serviceWrapper?.ServiceCancellation.IsCancellationRequested == false)
                {
                    serviceWrapper?.OnStop();
                }
                ExitCode = serviceWrapper?.ExitCode ?? 0;
                base.OnStop();
            }
            catch (Exception e)
            {
                EventLogger.LogError($"Failed while Handling Stop Event : {e}");
            }
        }

        /// <summary>
        /// Session change event handler
        /// </summary>
        /// <param name="changeDescription">Change Description from <see cref="SessionChangeReason"/></param>
        protected override void OnSessionChange(SessionChangeDescription changeDescription)
        {
            try
            {
                serviceWrapper?.OnSessionChange(changeDescription);
            }
            catch (Exception e)
            {
                EventLogger.LogError($"Failed while Handling Session Change Event : {e}");
            }
        }

        /// <summary>
        ///     Computer shutdown event handler
        /// </summary>
        protected override void OnShutdown()
        {
            try
            {
                serviceWrapper?.OnShutdown();
            }
            catch (Exception e)
            {
                EventLogger.LogError($"Failed while Handling Shutdown Event : {e}");
            }
        }

        private void SetServiceProperties()
        {
            try
            {
                AutoLog = true;
                CanShutdown = true;
                CanHandleSessionChangeEvent = true;
                ServiceName = "LanvarenService";
                /* This will ensure we not stopping the service manually*/
                CanStop = false;
            }
            catch (Exception e)
            {
                EventLogger.LogError($"Failed while instantiating service : {e}");
            }
        }

        #region -- Startup Methods/Events --

        /// <summary>
        ///     Background task / Engine startup start here
        /// </summary>
        private void StartBusiness()
        {
            try
            {
                /* Do this first*/
                serviceWrapper = new Win.Startup.Startup().StartServiceWrapper();
                EventLogger.LogInformation("EvviNo Intelligent Hub business Starting.", "");
                string[] args = Environment.GetCommandLineArgs();
                args = args != null && args.Length > 1 ? args.Skip(1).ToArray() : Array.Empty<string>(); /* Remove the exe, left with command line args*/

                serviceWrapper.OnStart(args);

                EventLogger.LogInformation("EvviNo Intelligent Hub Business Started.", "");

                serviceWrapper.ServiceCancellation.Register(Stop);
            }
            catch (Exception e)
            {
                EventLogger.LogError($"Failed to handle business startup : {e}");
            }
        }
        #endregion
    }
}
