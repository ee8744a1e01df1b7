/*
 * Registers the health-monitoring business services in a DI container and supplies a factory that
 * hands out one timer per timer kind. Nearly every registration is a TryAdd singleton, so an
 * earlier registration for the same interface keeps priority. ITimer alone is transient, which
 * lets TimerFactory resolve a fresh timer for each new kind. The factory then caches that timer,
 * so later requests for the same kind get the same object.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using EvviNo.Hub.Common;
using EvviNo.Hub.UpdateManager;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.ConfigOverride;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.FileAction;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.RegistryHelper;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.SecurityManager;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.Timer;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.Wrapper.Implementation;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.Wrapper.Interface;
using EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Implementation;
using EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Interface;
using EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.TaskSchedulerJob;
using IRegistryHelper = EvviNo.Hub.Win32Agent.HealthMonitoring.Common.RegistryHelper.IRegistryHelper;
using RegistryHelper = EvviNo.Hub.Win32Agent.HealthMonitoring.Common.RegistryHelper.RegistryHelper;

namespace EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.DI
{
    public static class HealthMonitoringServiceCollectionExtensions
    {
        /// <summary>
        /// TryAdd leaves any existing registration for an interface in place. The same collection
        /// is returned so calls can be chained.
        /// </summary>
        public static IServiceCollection AddHealthMonitoringBusiness(this IServiceCollection serviceCollection)
        {
            serviceCollection.TryAddSingleton<IFileSystemWrapper, FileSystemWrapper>();
            serviceCollection.TryAddSingleton<IPerformFileActions, FileActions>();
            serviceCollection.TryAddSingleton<IRegistryManager, RegistryManager>();
            serviceCollection.TryAddSingleton<IServiceInstallHelper, ServiceInstallHelper>();
            serviceCollection.TryAddSingleton<ISetupMaintenanceOperation, SetupMaintenance>();
            serviceCollection.TryAddSingleton<IManageMsftTaskSchedulerJobs, MsftTaskSchedulerJobsManager>();
            serviceCollection.TryAddSingleton<IMonitorForCommand, CommandMonitor>();
            serviceCollection.TryAddSingleton<ITriggerRepair, RepairTrigger>();
            serviceCollection.TryAddSingleton<IFileSystemAccessController, FileSystemAccessController>();
            serviceCollection.TryAddSingleton<IProcessWrapper, ProcessWrapper>();
            serviceCollection.TryAddSingleton<IHealthMonitoringBusiness, HealthMonitoringBusiness>();
            serviceCollection.TryAddSingleton<ISetUpServiceProperties, SetUpServiceProperties>();
            serviceCollection.TryAddSingleton<IRegistryHelper, RegistryHelper>();
            serviceCollection.TryAddSingleton<IMonitorService, ServiceMonitor>();
            serviceCollection.TryAddSingleton<IOverrideConfig, ConfigRegistryOverride>();
            serviceCollection.TryAddSingleton<ITimerFactory, TimerFactory>();
            // Transient means each resolution yields a new timer, which is how TimerFactory gets a
            // distinct timer per kind. As a singleton, every kind would share one timer.
            serviceCollection.TryAddTransient<ITimer, TimerOperation>();
            serviceCollection.TryAddSingleton<IDateTimeProvider, DateTimeProvider>();
            serviceCollection.TryAddSingleton<IUpdateContextProvider, UpdateContextProvider>();
            serviceCollection.TryAddSingleton<IRecoveryValidator, RecoveryValidator>();
            serviceCollection.TryAddSingleton<ILegacyHealthMonitoringCleaner, LegacyHealthMonitoringCleaner>();
            serviceCollection.TryAddSingleton<ITaskServiceWrapper, TaskServiceWrapper>();
            return serviceCollection;
        }
    }

    public class TimerFactory : ITimerFactory
    {
        private readonly IServiceProvider serviceProvider;
        /// <summary>
        /// Maps each timer kind to its timer; entries are added on first request and never removed
        /// here.
        /// </summary>
        private readonly IDictionary<TimerEventInstance, ITimer> timerInstances;

        public TimerFactory(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
            timerInstances = new ConcurrentDictionary<TimerEventInstance, ITimer>();
        }

        /// <summary>
        /// Returns the cached timer for the kind, or resolves and caches a new one. The lock makes
        /// the check-and-add one step, so two threads asking for the same new kind get one instance
        /// and Add does not hit a duplicate key. Example: the first call with kind A resolves and
        /// stores T1, later calls with A return T1, and a call with kind B resolves a separate T2.
        /// </summary>
        public ITimer GetInstance(TimerEventInstance timerType)
        {
            ITimer timer;
            lock (timerInstances)
            {
                if (timerInstances.ContainsKey(timerType) && timerInstances.TryGetValue(timerType, out timer))
                {
                    return timer;
                }

                // GetService returns null when ITimer is not registered; that null would then be
                // stored and returned for this kind.
                timer = serviceProvider.GetService<ITimer>();
                timerInstances.Add(timerType, timer);
                return timer;
            }
        }
    }

    public interface ITimerFactory
    {
        ITimer GetInstance(TimerEventInstance timerType);
    }
}
