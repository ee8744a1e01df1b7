/*
 * Entry point for both the service and a scheduled-task mode. It registers the business services
 * and logging in a container, then logs the run mode and architecture. With no arguments it runs
 * HealthMonitoringService under the service control manager. With the task-scheduler argument it
 * builds a RecoveryValidator by hand and calls VerifyAndInstallService. Any other first argument
 * only does the logging. Exceptions are logged, and Serilog is always flushed on exit.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.FileAction;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.Wrapper.Implementation;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.Wrapper.Interface;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Entity;
using EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.DI;
using EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Implementation;
using EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Interface;
using EvviNo.Hub.Logging;

namespace EvviNo.Hub.Win32Agent.HealthMonitoringService
{
    public class Program
    {
        private static ILogger logger;
        public static void Main(string[] args)
        {
            try
            {
                // The handler is registered first, but it logs through Program.logger, which stays
                // null until Log.CreateLogger runs below, so earlier crashes are not logged by it.
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
                var osArchitecture = RuntimeInformation.OSArchitecture;
                var procArchitecture = RuntimeInformation.ProcessArchitecture;
                // A pointer size of 8 bytes means a 64-bit process, whatever the OS architecture
                // is.
                var is64Bit = IntPtr.Size == 8;

                var serviceCollection = new ServiceCollection();

                serviceCollection.AddHealthMonitoringBusiness();
                serviceCollection.ConfigureLogger(null, true);

                var serviceProvider = serviceCollection.BuildServiceProvider();
                // The logger comes from the static Log factory, not from the service provider.
                logger = Log.CreateLogger<Program>();

                // UserInteractive is false when the service control manager starts the process;
                // "LocalSystem" is only the label logged for that case.
                var mode = Environment.UserInteractive ? "UserInteractiveMode" : "LocalSystem";
                logger.LogInformation("Hub Health Monitoring service started. ({mode})", mode);
                logger.LogInformation("Arch: {arch}, Processor: {procArch}, 64bit: {is64Bit}",
                   osArchitecture, procArchitecture, is64Bit);

                if (args.Length == 0)
                {
                    var HealthMonitoringService = new HealthMonitoringService(
                        serviceProvider,
                        serviceProvider.GetRequiredService<ILogger<HealthMonitoringService>>()
                    );
                    // Blocks until the service stops, so the finally block runs only after that.
                    ServiceBase.Run(HealthMonitoringService);
                }
                else if (args[0].Equals(Constants.TaskSchedulerJobArgument, StringComparison.OrdinalIgnoreCase))
                {
                    // Each wrapper is built directly, and only the loggers come from the
                    // container.
                    var fileSystemWrapper = new FileSystemWrapper();
                    var fileActions = new FileActions(new FileSystemWrapper(), serviceProvider.GetRequiredService<ILogger<FileActions>>());
                    var processWrapper = new ProcessWrapper(serviceProvider.GetRequiredService<ILogger<ProcessWrapper>>());
                    var windowsServiceWrapper = new ServiceInstallHelper(new FileActions(new FileSystemWrapper(), serviceProvider.GetRequiredService<ILogger<FileActions>>()), serviceProvider.GetRequiredService<ILogger<ServiceInstallHelper>>());
                    var winServiceRecoveryValidator = new RecoveryValidator(fileSystemWrapper, fileActions, processWrapper, windowsServiceWrapper, serviceProvider.GetRequiredService<ILogger<RecoveryValidator>>());
                    winServiceRecoveryValidator.VerifyAndInstallService();
                }
            }
            catch (Exception ex)
            {

                // If the failure came before the logger was created, this falls back to
                // Log.Logger; the null-conditional call keeps the handler from throwing when both
                // are null.
                Program.logger = Program.logger ?? Log.Logger;
                Program.logger?.LogError(ex, nameof(Exception));
            }
            finally
            {
                Program.logger?.LogInformation("Hub Health Monitoring service exiting.");
                // Flushes buffered Serilog events before the process ends.
                Serilog.Log.CloseAndFlush();
            }
        }
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The as-cast yields null for a non-Exception object, so the logged message is then
            // null.
            var exception = e.ExceptionObject as Exception;

            Program.logger?.LogCritical("CurrentDomain_UnhandledException -- {exception}", exception?.Message);
        }
    }
}
