/*
 * Serves as the executable's entry point. It builds the service container through a plugin
 * resolver, sets up logging, and stops early unless an agent registry value is present. It then
 * chooses a path by its arguments: a three-argument BitLocker To Go prompt shows MasterPage, three
 * or four arguments starting with "EnrollDM" run device management enrollment and print the result
 * code, and a single argument runs the Intel module handler. Whatever path is taken, it cancels
 * the shared cancellation source, flushes Serilog and disposes the container at the end.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.NativeEnrollment.Helper;
using VELVEREN.Win32.NativeEnrollment.Pages;
using VELVEREN.Win32.ProjectResources;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.DI;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.MDMRegistration;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using EvviNo.Hub.Common;
using EvviNo.Hub.Device.Management.WinMock.Extensions;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Sdk.ClientPlatform.MicrosoftPluginResolver;
using EvviNo.Hub.Win32Agent.ClientCommunication;
using EvviNo.Hub.Win32Agent.DI;
using EvviNo.Hub.Win32Agent.IntelCloudIntegration;
using EvviNo.Hub.Win32Agent.IntelCloudIntegration.DI;

namespace VELVEREN.Win32.NativeEnrollment
{
    /// <summary>
    /// Program
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Exposes the raw command line to other code in the assembly.
        /// </summary>
        internal static string[] Arguments { get; set; }

        /// <summary>
        /// The same instance is registered as IProcessCancellationProvider and cancelled at
        /// shutdown, so services holding it see the process ending.
        /// </summary>
        private static readonly CancellationWrapper CancellationWrapper = new();
        /// <summary>
        /// Static so the unhandled-exception handler can use it; it stays null until the container
        /// resolves it.
        /// </summary>
        private static ILogger logger = null;

        /// <summary>
        /// Main
        /// </summary>
        /// <param name="args"></param>
        [STAThread]
        private static async Task Main(string[] args)
        {
            Arguments = args;
            // Hooked before any services are built, so failures on any thread are at least
            // reported through the logger once it exists.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            var pluginResolver = new PluginResolver();
            var serviceCollection = (IServiceCollection)pluginResolver.GetOrAddServiceCollection(nameof(INativeEnrollment));
            serviceCollection.ConfigureLogger();
            // Registered before the other Add calls, so the TryAdd there cannot be shadowed by a
            // later registration of the same type.
            serviceCollection.TryAddSingleton<IProcessCancellationProvider>(CancellationWrapper);
            serviceCollection.AddProvider().AddWin32UtilitiesCore().AddDeviceManagement().AddNativeEnrollmentDependencies()
                .AddClientCommunicationToCollection<INativeEnrollment>(pluginResolver).AddCommonIntelCloudServicesToCollection();
            // The whole service chain must be complete at this point, because the provider is
            // built once and shared through ServiceProviderHandle.
            var serviceProvider = serviceCollection.BuildServiceProvider<INativeEnrollment>(pluginResolver);
            try
            {
                ServiceProviderHandle.ServiceProvider = serviceProvider;
                logger = ServiceProviderHandle.ServiceProvider.GetService<ILoggerFactory>()?.CreateLogger<Program>();

                try
                {
                    logger.LogAssemblyInfo(args);
                    logger.LogInformation("Native Enrollment exe Started.");
                    var registryManager = ServiceProviderHandle.ServiceProvider.GetService<IRegistryManager>();
                    // The value is looked up in the 64-bit registry view; if it is missing, the
                    // method returns, but both finally blocks still cancel, flush and dispose.
                    if (!registryManager.HasValue("SOFTWARE\\LANVAREN", "awsecureV2", RegistryView.Registry64))
                    {
                        logger.LogWarning("Agent not installed, initialized, or is being uninstalled. Cannot proceed.");
                        return;
                    }
                    // Handled before the proxy setup, so the BitLocker To Go prompt never waits on
                    // proxy initialization.
                    if (args.Length == 3 && args[0] == "BitlockerToGoPasswordPrompt")
                    {
                        logger.LogInformation("Hub -BitLocker To Go Native window started.");
                        MasterPage.ExecutionType = ExecutionType.BitlockerToGo;
                        MasterPage.IsRunningInStandardUserContext = true;
                        Application.EnableVisualStyles();                    
                        // WinForms needs a single-threaded apartment, so the form runs on a thread
                        // set to STA, and Join blocks until the form closes so cleanup happens
                        // afterward.
                        var promptThread = new System.Threading.Thread(() => Application.Run(ServiceProviderHandle.ServiceProvider.GetService<MasterPage>()));
                        promptThread.SetApartmentState(System.Threading.ApartmentState.STA);
                        promptThread.Start();
                        promptThread.Join();
                        return;
                    }

                    var awProxy = ServiceProviderHandle.ServiceProvider.GetService<IWebProxyAsync>();
                    await awProxy.InitializeAsync().ConfigureAwait(false);
                    // Set before enrollment so later WebRequest-based traffic uses the initialized
                    // proxy.
                    WebRequest.DefaultWebProxy = awProxy;
                    if ((args.Length == 3) || (args.Length == 4))
                    {
                        if (args[0] == "EnrollDM")
                        {
                            try
                            {
                                logger.LogInformation("Hub -Native Client enrollment Started.");
                                // Only a fourth argument supplies the one-time code; for example
                                // "EnrollDM a b" gives a null otp, and "EnrollDM a b c" passes
                                // "c".
                                var otp = args.Length == 4 ? args[3] : null;
                                // The second argument goes through Unprotect before use; the third
                                // is passed as given.
                                var result = NativeDmEnrollmentHelper.HandleDmClientEnrollment(args[1].Unprotect(), args[2], otp);
                                // Written to standard output so the process that started this one
                                // can read the enrollment code.
                                Console.WriteLine(result);
                                logger.LogInformation("Hub -Native Client enrollment code {enrollmentCode}.", result);
                            }
                            catch (Exception ex)
                            {
                                logger.LogError(ex, "Hub -Native Client enrollment failed.");
                                // A failure still leaves a code on standard output, so the caller
                                // always receives some result for "EnrollDM".
                                Console.WriteLine(DmEnrollmentCode.CustomMDMServiceRegistrationError);
                            }
                        }
                    }

                    // A single argument is handed to the Intel module handler as is; none of the
                    // paths above can reach this check.
                    if (args.Length == 1)
                    {
                        var iintelClientHelper = ServiceProviderHandle.ServiceProvider.GetService<IIntelClientHelper>();
                        logger.LogInformation("Intel executor arguments {Args}", args[0]);
                        await iintelClientHelper.ExecuteIntelModulesHandlerAsync(args[0]).ConfigureAwait(false);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogCritical(ex, "{exception}", ex.Message);
                }
                finally
                {
                    // Runs after every path, including the early returns, so background work
                    // observing the provider is told to stop.
                    CancellationWrapper.CancellationSource.Cancel();
                    // Flushed before the container is disposed, so log entries written during
                    // shutdown are not lost.
                    Serilog.Log.CloseAndFlush();
                }
            }
            finally
            {
                if (serviceProvider != null)
                {
                    // Disposing the provider also disposes the disposable services it created,
                    // including singletons.
                    await serviceProvider.DisposeAsync();
                }
            }
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var exeArgs = e.ExceptionObject as Exception;
            // The null-conditional call skips logging if the exception arrives before the logger
            // has been resolved.
            logger?.LogCritical("CurrentDomain_UnhandledException -- {Message}", exeArgs?.Message);
        }
    }
}
