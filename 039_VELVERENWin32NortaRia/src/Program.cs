using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Common;
using EvviNo.Hub.Device.Management.WinMock.Extensions;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Win32Agent.AppXBusiness.DI;
using EvviNo.Hub.Win32Agent.ClientCommunication;
using EvviNo.Hub.Sdk.ClientPlatform.MicrosoftPluginResolver;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppListSample;
using EvviNo.Hub.Win32Agent.DI;
using EvviNo.WUA.DeviceSensor.Business.DI;
using VELVEREN.Win32.AppManagerBusiness.DI;
using VELVEREN.Win32.Utilities.DI;
using VELVEREN.Win32.NortaRia.Hub;

namespace VELVEREN.Win32.NortaRia
{
    /// <summary>
    /// The command processor (AWProcessCommands): with no arguments it works through the command queue;
    /// "enroll"/"unenroll" followed by key=value arguments, "sync", "repair" or "logs &lt;folder&gt;" select the other runs.
    /// </summary>
    public class Program
    {
        public static async Task<int> Main(string[] args)
        {
            var pluginResolver = new PluginResolver();
            var serviceCollection = (IServiceCollection)pluginResolver.GetOrAddServiceCollection(nameof(IAWProcessCommands));
            serviceCollection.ConfigureLogger();
            RegisterServices(serviceCollection, pluginResolver);
            await using var serviceProvider = serviceCollection.BuildServiceProvider<IAWProcessCommands>(pluginResolver);
            var logger = serviceProvider.GetRequiredService<ILogger<Program>>();
            try
            {
                int result = await serviceProvider.GetRequiredService<INortaRia>().ExecuteAsync(CreateContext(args)).ConfigureAwait(false);
                logger.LogInformation("Command processor finished with {Result}.", result);
                return result;
            }
            catch (Exception exception)
            {
                logger.LogCritical(exception, "Command processor failed.");
                return -1;
            }
        }

        /// <summary>
        /// The command processor's services; it talks to the Hub through client communication as its IAWProcessCommands plugin.
        /// </summary>
        public static IServiceCollection RegisterServices(IServiceCollection serviceCollection, PluginResolver pluginResolver)
        {
            serviceCollection.AddProvider().AddWin32Utilities().AddDeviceManagement().AddDiagnosticBusiness().AddInterrogatorToCollection()
                .AddBitLockerServicesToCollection().AddWin32AgentAppx().AddDeviceSensorServiceBusinessToCollection().AddAppManagerProvisionHandlers()
                .AddCommandProcessorServicesToCollection().AddWin32AgentPluginDependencies().AddClientCommunicationToCollection<IAWProcessCommands>(pluginResolver);
            // The device-management resources (029) build on this assembly, so their registration is found by name beside it.
            Type.GetType("EvviNo.Hub.DeviceManagementResources.DI.DeviceManagementResourceServiceCollectionExtensions, EvviNo.Hub.DeviceManagementResources")
                ?.GetMethod("AddDeviceManagementResources").Invoke(null, new object[] { serviceCollection });
            serviceCollection.TryAddSingleton<IProcessCancellationProvider>(new CancellationWrapper());
            serviceCollection.TryAddSingleton<IHandleBranchCacheData, BranchCacheDataHandler>();
            serviceCollection.TryAddSingleton<INortaRiaRunnerHelper, NortaRiaRunnerHelper>();
            serviceCollection.TryAddSingleton<INortaRia, NortaRiaRunner>();
            return serviceCollection;
        }

        internal static NortaRiaContext CreateContext(string[] args)
        {
            string mode = args.FirstOrDefault()?.TrimStart('/', '-').ToLowerInvariant();
            Dictionary<string, string> arguments = args.Skip(1).Select(a => a.Split(new[] { '=' }, 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
            return new NortaRiaContext
            {
                Synch = mode == "sync",
                RepairDeem = mode == "repair",
                LogCollectionPath = mode == "logs" ? args.ElementAtOrDefault(1) : null,
                EnrollmentArguments = mode == "enroll" ? arguments : null,
                UnEnrollmentArguments = mode == "unenroll" ? arguments : null
            };
        }
    }
}
