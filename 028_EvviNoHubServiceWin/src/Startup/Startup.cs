/*
 * Builds a separate generic host whose services come from the task-scheduler library, with
 * Serilog-backed logging, and returns the IServiceWrapper it resolves. Build runs the
 * ConfigureServices callback, which also assigns the logger field, so anything logged before Build
 * is silently dropped. After Build, the provider is published to ServiceProviderHandle and the
 * PluginResolver before the wrapper is resolved. The host is then started without waiting for it,
 * using the wrapper's own cancellation token.
 */
using VELVEREN.Win32.TaskScheduler.DI;
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using VELVEREN.Win32.Utilities.Wrapper;
using VELVEREN.Win32.Utilities.DI;
using EvviNo.Hub.Sdk.ClientPlatform.MicrosoftPluginResolver;
using Serilog.Extensions.Logging;
using EvviNo.Hub.Logging;
using VELVEREN.Win32.TaskScheduler.Logging;
using Serilog;
using System.Diagnostics.CodeAnalysis;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Win32Agent.Common;
using Microsoft.Extensions.Configuration;

namespace EvviNo.Hub.Service.Win.Startup
{
    /// <summary>
    /// Builds and starts the host that makes Agent ready for DI/IoC
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class Startup
    {
        /// <summary>
        /// Stays null until LogStartupInfo runs during Build, which is why most uses go through the
        /// null-conditional operator.
        /// </summary>
        private ILogger<Startup> logger;

        /// <summary>
        /// Starts the service wrapper.
        /// </summary>
        /// <returns> <see cref="IServiceWrapper"/>implementation </returns>
        public IServiceWrapper StartServiceWrapper()
        {
            // Subscribed before Build, but until the logger is assigned this handler writes
            // nothing.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            IHost host = CreateHostBuilderWithTaskScheduler().Build();
            PostBuildTask(host.Services);
            var serviceWrapper = host.Services.GetService<IServiceWrapper>();
            // Not awaited, so the wrapper is returned while the hosted services may still be
            // starting; cancelling ServiceCancellation cancels this start.
            host.StartAsync(serviceWrapper.ServiceCancellation).Forget();
            logger?.LogInformation("EvviNo Intelligent Hub Business Started.");
            return serviceWrapper;
        }

        private IHostBuilder CreateHostBuilderWithTaskScheduler()
            => new HostBuilder()
            .ConfigureServices((hostContext, serviceCollection) =>
            {
                // use extension method
                serviceCollection.ConfigureLogger(LogConfigurator.GetMap(), true, false, null, null, null);
                // Placed after ConfigureLogger because it builds its logger from the static
                // Serilog.Log.Logger.
                LogStartupInfo();
                serviceCollection.AddServicesForTaskScheduler();
                // TryAdd keeps any IServiceWrapper registration made earlier, such as by
                // AddServicesForTaskScheduler; otherwise the wrapper is whatever the container
                // returns for TaskScheduler.
                serviceCollection.TryAddSingleton<IServiceWrapper>(sp => sp.GetService<VELVEREN.Win32.TaskScheduler.TaskScheduler>());
            });

        private void LogStartupInfo()
        {
            /* Special Case: 
             * 1) We can't have UserInteractive true as LocalAdmin, since we always spwaning a app process on a different User Session UI environment(RDS, VDI or XenApp). During Service start up, system doesn't know UI environment/Session
             * 2) We need System privileged accounts while TaskScheduler Service operation, hence it is not advisable to use other account to run nexthub agent itself */

            logger = new SerilogLoggerFactory(Serilog.Log.Logger).CreateLogger<Startup>();

            // The label depends only on UserInteractive; the account actually running the process
            // is not checked.
            string operationMode = (Environment.UserInteractive) ? "UserInteractiveMode" : "LocalSystem";
            string machineName = Environment.MachineName;
            string environmentGroup = Environment.UserDomainName + "\\" + Environment.UserName;
            var processorCount = Environment.ProcessorCount;

            // These three calls capture a snapshot of thread-pool limits and free threads at
            // startup, for diagnostics only.
            ThreadPool.GetMinThreads(out int minWorkerThreads, out int minIocpThreads);
            ThreadPool.GetMaxThreads(out int maxWorkerThreads, out int maxIocpThreads);
            ThreadPool.GetAvailableThreads(out int availWorkerThreads, out int availIocpThreads);

            logger?.LogInformation("EvviNo Intelligent Hub Business starting. ({Mode}) \t Machine Name : {MachineName} \t ENVIRONMENTGROUP: ({EnvName})", operationMode, machineName, environmentGroup);
            logger.LogAssemblyInfo();
            logger?.LogInformation(
                "No. of processors: {ProcessorCount} \t Worker Threads : [Min : {MinWorkerThreadCount}] [Max : {MaxWorkerThreadCount}] [Available : {WorkerThreadCount}] \t IOCP Threads : [Min : {MinIocpThreadCount}] [Max : {MaxIocpThreadCount}] [Available : {IocpThreadCount}]",
                processorCount, minWorkerThreads, maxWorkerThreads, availWorkerThreads, minIocpThreads, maxIocpThreads,
                availIocpThreads);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var exception = e.ExceptionObject as Exception;
            // Only the message is logged, not the stack, and nothing is written while the logger
            // is still null.
            logger?.LogCritical("CurrentDomain_UnhandledException -- {Message}", exception?.Message);
        }

        private void PostBuildTask(IServiceProvider serviceProvider)
        {
            ServiceProviderHandle.ServiceProvider = serviceProvider;
            // Registers the provider under the key "IWin32Agent", which nameof yields at compile
            // time.
            serviceProvider.GetService<PluginResolver>().AddServiceProvider(nameof(IWin32Agent), ServiceProviderHandle.ServiceProvider);
        }
    }
}
