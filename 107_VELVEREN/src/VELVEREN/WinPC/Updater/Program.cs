/*
 * Runs the updater console tool: it checks for administrator rights, builds the dependency
 * container, handles an optional command word, and otherwise runs the agent update. Main registers
 * the services, stores the provider in ServiceProviderHandle and passes it to HandleArgsAsync,
 * whose tuple says whether to stop with an exit code or continue into UpdateAgentAsync with a
 * restart flag. The static CancellationWrapper is shared with the container and cancelled after
 * the update or its failure, before logs are flushed and the provider is disposed.
 */
namespace VELVEREN.WinPC.Updater
{
    using System;
    using System.Linq;
    using System.Security.Principal;
    using System.Threading.Tasks;

    using VELVEREN.Win32.Utilities;
    using VELVEREN.Win32.Utilities.CertificateWrapper;
    using VELVEREN.Win32.Utilities.FileSignatureValidator;
    using VELVEREN.Win32.Utilities.Helper;
    using VELVEREN.Win32.Utilities.Platforms.Windows;
    using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation;
    using VELVEREN.Win32.Utilities.ProcessStartHelper;
    using VELVEREN.Win32.Utilities.RegistryManager;
    using VELVEREN.Win32.Utilities.ServiceInstall;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using VELVEREN.Win32.Utilities.Wrapper.Abstract;
    using VELVEREN.Win32.Utilities.Wrapper.Implementation;

    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.DependencyInjection.Extensions;
    using Microsoft.Extensions.Logging;

    using EvviNo.Hub.Common;
    using EvviNo.Hub.Logging;
    using EvviNo.Hub.UpdateManager;

    internal class Program
    {
        protected Program()
        {
        }

        /// <summary>
        /// Registered as the IProcessCancellationProvider instance, so components resolved from the
        /// container see the same source that Main cancels at the end.
        /// </summary>
        private static readonly CancellationWrapper CancellationWrapper = new();

        /// <summary>
        /// Null until Main creates it, which is why the crash handler uses a null-conditional call.
        /// </summary>
        private static ILogger<Program> logger = null;

        public static async Task<int> Main(string[] args)
        {
            // Install global exception handler for CLR crashes.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            var isAdmin = new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            // Only the first argument is compared, case-insensitively, so verify must come first
            // to count.
            var isVerify = args.Length > 0 && args[0].ToLower() == "verify";

            // Verify is the only command allowed without administrator rights, and it also turns
            // on console logging below.
            if (!isAdmin && !isVerify)
            {
                Console.WriteLine("Updater must be run as system or admin.");
                return 1;
            }

            var serviceCollection = new ServiceCollection();

            // include "consolelogging" argument for console output
            bool consoleLogging = args.Contains("/consolelogging") || isVerify;

            // The Program logger is created from Log right after this; the default branch of
            // HandleArgsAsync and the crash handler depend on it being set.
            serviceCollection.ConfigureLogger(writeToConsole: consoleLogging);

            logger = Log.CreateLogger<Program>();
            Log.LogAssemblyInfo(logger, args);

            // TryAdd registers a service type only if it is not yet present, so the first
            // registration of each interface wins; transient types give a new instance per
            // resolve, the rest one shared instance.
            serviceCollection.TryAddTransient<IIpcHelperLite, IpcHelperLite>();
            serviceCollection.TryAddSingleton<IFileSystemWrapper, FileSystemWrapper>();
            serviceCollection.TryAddSingleton<IStopAgentHelper, StopAgentHelper>();
            serviceCollection.TryAddSingleton<IProcessWrapper, ProcessWrapper>();
            serviceCollection.TryAddTransient<IAwProcess, AwProcess>();
            serviceCollection.TryAddTransient<IAwProcessFactory, AwProcessFactory>();
            serviceCollection.TryAddSingleton<IProcessHelper, ProcessHelper>();
            serviceCollection.TryAddSingleton<IWin32ProcessesInternal, Win32ProcessesInternal>();
            serviceCollection.TryAddSingleton<IDllImports, DllImports>();
            serviceCollection.TryAddSingleton<IHelperInternal, HelperInternal>();
            serviceCollection.TryAddSingleton<IRegistryManager, RegistryManager>();
            serviceCollection.TryAddSingleton<IProcessCancellationProvider>(CancellationWrapper);
            serviceCollection.TryAddSingleton<IServiceInstallWrapper, ServiceInstallWrapper>();
            serviceCollection.TryAddSingleton<IUpdateWindowsAgent, UpdateWindowsAgent>();
            serviceCollection.TryAddSingleton<IUpdateContextProvider, UpdateContextProvider>();
            serviceCollection.TryAddSingleton<IDateTimeProvider, DateTimeProvider>();
            serviceCollection.TryAddSingleton<IPackageValidation, PackageValidation>();
            serviceCollection.TryAddSingleton<IProcessHelperInternal, ProcessHelperInternal>();
            serviceCollection.TryAddSingleton<ICreateProcessAsUserWrapper, CreateProcessAsUserWrapper>();
            serviceCollection.TryAddSingleton<IWinTrustVerifier, WinTrustVerifier>();
            serviceCollection.TryAddSingleton<IX509CertificateChecker, X509CertificateChecker>();
            serviceCollection.TryAddSingleton<ICertificateWrapper, CertificateWrapper>();
            serviceCollection.TryAddSingleton<IProtectedDataWrapper, ProtectedDataWrapper>();

            var serviceProvider = serviceCollection.BuildServiceProvider();

            try
            {
                // Set before any command runs, so code reading ServiceProviderHandle during a
                // command sees this provider.
                ServiceProviderHandle.ServiceProvider = serviceProvider;
                int exitCode = 0;
                try
                {
                    (bool exit, bool restart, int returncode) = await HandleArgsAsync(serviceProvider, args).ConfigureAwait(false);
                    // An early return skips the update, the cancellation and the explicit log
                    // flush below; the finally block still disposes the provider.
                    if (exit)
                    {
                        return returncode;
                    }

                    var manager = serviceProvider.GetService<IUpdateWindowsAgent>();
                    // Reached with no argument, an unknown argument, imagescenario with restart
                    // set, or msipath after a successful copy.
                    await manager.UpdateAgentAsync(restart).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Unhandled exception");
                    // Any exception from command handling or the update turns the exit code into
                    // -1.
                    exitCode = -1;
                }

                CancellationWrapper.CancellationSource.Cancel();
                Serilog.Log.CloseAndFlush();
                return exitCode;
            }
            finally
            {
                if (serviceProvider != null)
                {
                    await serviceProvider.DisposeAsync();
                }
            }
        }

        /// <summary>
        /// Maps the first argument to an action; Exit true ends Main with Code, Exit false
        /// continues into the update with Restart.
        /// </summary>
        private static async Task<(bool Exit, bool Restart, int Code)> HandleArgsAsync(IServiceProvider serviceProvider, string[] args)
        {
            if (args.Length == 0)
            {
                return (Exit: false, Restart: false, 0);
            }

            switch (args[0].ToLower())
            {
                case "imagescenario":
                    return (Exit: false, Restart: true, 0);

                case "stopagent":
                    {
                        var results = await serviceProvider.GetService<IStopAgentHelper>().StopAgentServiceAsync().ConfigureAwait(false);
                        // Failure maps to exit code 1, success to 0.
                        return !results
                            ? (Exit: true, Restart: false, 1)
                            : (Exit: true, Restart: false, 0);
                    }

                case "stopprocesses":
                    // The outcome is not inspected, so this exits with 0 unless it throws.
                    await serviceProvider.GetService<IStopAgentHelper>().StopAgentNonServicesAsync().ConfigureAwait(false);
                    return (Exit: true, Restart: false, 0);

                case "stopuseripc":
                    {
                        var results = await serviceProvider.GetService<IStopAgentHelper>().StopUserIpcAsync().ConfigureAwait(false);
                        return !results
                            ? (Exit: true, Restart: false, 1)
                            : (Exit: true, Restart: false, 0);
                    }

                case "restartagent":
                    {
                        var results = await serviceProvider.GetService<IStopAgentHelper>().RestartAgentServiceAsync().ConfigureAwait(false);
                        return !results
                            ? (Exit: true, Restart: false, 1)
                            : (Exit: true, Restart: false, 0);
                    }

                case "verify":
                    {
                        var diff = serviceProvider.GetService<IPackageValidation>().ValidateAgentInstallation();
                        // Null from validation becomes -1; otherwise the code is the number of
                        // differing files, so two hash mismatches exit with 2 and 0 means every
                        // file matched.
                        return diff == null
                            ? (Exit: true, Restart: false, -1)
                            : (Exit: true, Restart: false, (diff.Count));
                    }

                case "msipath":
                    {
                        // Without a path argument nothing is copied and the tool exits with 0.
                        if (args.Length > 1)
                        {
                            var result = serviceProvider.GetService<IUpdateWindowsAgent>().CopyMsiToUpdateFolder(args[1]);
                            // A successful copy continues into the update without restart; a
                            // failed copy exits with 0.
                            return (Exit: !result, Restart: false, 0);
                        }

                        return (Exit: true, Restart: false, 0);
                    }

                default:
                    // An unknown word is only logged; after the break the update runs as if no
                    // argument had been given.
                    logger.LogWarning("Unknown argument provided: {arg}", args[0]);
                    break;
            }

            return (Exit: false, Restart: false, 0);
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var exception = e.ExceptionObject as Exception;
            // Only the message is logged, not the stack trace; if ExceptionObject is not an
            // Exception the message is null.
            logger?.LogCritical("CurrentDomain_UnhandledException -- {message}", exception?.Message);
        }
    }
}
