/*
 * Periodically checks whether a fixed-name Windows service is stopped and, if so, starts it again,
 * unless an update or installer run is in progress or a registry registration value is absent.
 * StartServiceMonitoring sets the intervals, subscribes the elapsed handler and starts the timer
 * obtained from the factory. Each elapse runs the check and then starts the timer again with the
 * regular interval. StopMonitoringService detaches the handler.
 */
using VELVEREN.Win32.Utilities.RegistryManager;
using System;
using System.Timers;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.ConfigOverride;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.Timer;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Entity;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Entity.Service;
using EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.DI;
using EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Interface;
using EvviNo.Hub.UpdateManager;

namespace EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Implementation
{
    public class ServiceMonitor : IMonitorService
    {
        private readonly IOverrideConfig configOverride;
        private readonly IRegistryManager registryManager;
        private readonly IServiceInstallHelper serviceInstallHelper;
        private readonly IUpdateContextProvider updateContextProvider;
        private readonly ITimer timerInstance;
        private readonly ILogger<ServiceMonitor> logger;

        /// <summary>
        /// Delay before the first check; configuration can override both intervals, given in
        /// seconds.
        /// </summary>
        private int initialServiceCheckInterval = 900000; //CheckInterval is 15 minutes (15*60*1000(in ms)) 
        private int serviceCheckInterval = 14400000; //CheckInterval is 4 Hours (4*60*60*1000) in ms

        public ServiceMonitor(ITimerFactory timerFactory, IOverrideConfig configOverride, IRegistryManager registryManager, IServiceInstallHelper serviceInstallHelper,
            IUpdateContextProvider updateContextProvider, ILogger<ServiceMonitor> logger)
        {
            this.configOverride = configOverride;
            this.registryManager = registryManager;
            this.serviceInstallHelper = serviceInstallHelper;
            this.updateContextProvider = updateContextProvider;
            this.logger = logger;
            timerInstance = timerFactory.GetInstance(TimerEventInstance.ServiceMonitor);
        }

        public bool StartServiceMonitoring()
        {
            try
            {
                //check for config override interval for service monitoring
                var timerIntervalFromOverride = configOverride.GetConfigOverrideValue(Constants.ServiceMonitoring);
                // Example: an override of "60" sets both intervals to 60000 ms, while a value that
                // does not parse as an integer keeps the 15-minute and 4-hour defaults.
                if (Int32.TryParse(timerIntervalFromOverride, out var checkinterval))
                {
                    logger.LogDebug("Configured Custom interval of {interval} for monitoring service", checkinterval);
                    initialServiceCheckInterval = checkinterval * 1000; //seconds to ms
                    serviceCheckInterval = checkinterval * 1000; //seconds to ms
                }
                timerInstance.Elapsed += TimerElapsedHandler;
                timerInstance.Start(initialServiceCheckInterval, false);
                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error Occured while Subscribing for Service Monitoring");
            }
            return false;

        }
        
        public void RestartLanvaRenService()
        {
            try
            {
                //Query Windows Service Status
                if (serviceInstallHelper.GetServiceStatus("LanvarenService") == ServiceInstallState.Stopped)
                {
                    var updateContext = updateContextProvider.Load();

                    // Prevent agent start during update, or if msi running
                    var isMsiRunning =
                        registryManager.GetValue(Constants.UpgradeCheckRegistryPath, Constants.Upgrade, false);
                    // This relies on the order of the UpdateState values: any state at or after
                    // Executing counts as an update in progress.
                    var isUpdateRunning = updateContext.State >= UpdateState.Executing ||
                        isMsiRunning;

                    logger.LogDebug("Upgrade status : {updateState}, msi running: {msiRunning}", updateContext.State, isMsiRunning);

                    if (isUpdateRunning)
                    {
                        logger.LogInformation("Skipping start of lanvaren service as agent update running");
                        return;
                    }

                    // The 64-bit registry view is read whatever the process bitness, and only the
                    // presence of the value matters.
                    var uemRegistered = registryManager.HasValue(
                        "SOFTWARE\\LANVAREN",
                        "awsecureV2",
                        Microsoft.Win32.RegistryView.Registry64);

                    if (!uemRegistered)
                    {
                        logger.LogWarning("Agent not initialized, or is being uninstalled");
                        return;
                    }

                    logger.LogInformation("Trying to start lanvaren service");
                    // The boolean result is not used; start failures are already logged inside
                    // StartInstalledService.
                    serviceInstallHelper.StartInstalledService("LanvarenService");
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the status query, update context or registry are logged here and
                // do not reach the timer handler.
                logger.LogError(ex, "Error while starting Lanvaren service");
            }
        }
        
        /// <summary>
        /// Detaches the handler so later elapses no longer run the check; this call does not stop
        /// the timer itself.
        /// </summary>
        public void StopMonitoringService()
        {
            timerInstance.Elapsed -= TimerElapsedHandler;
        }

        private void TimerElapsedHandler(object sender, ElapsedEventArgs e)
        {
            logger.LogDebug("Time to check service");
            RestartLanvaRenService();
            // The timer is started again only after the check returns. The first check runs after
            // the initial interval, and every later one after serviceCheckInterval.
            timerInstance.Start(serviceCheckInterval, true);
        }
    }
}
