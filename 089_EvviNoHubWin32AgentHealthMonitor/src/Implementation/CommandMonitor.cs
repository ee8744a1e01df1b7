using System;
using System.Timers;
using Microsoft.Extensions.Logging;
using VELVEREN.Win32.Utilities.RegistryManager;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.Timer;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Entity;
using EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.DI;
using EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Interface;

namespace EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Implementation
{
    /// <summary>
    /// Watches the registry for a Hub repair request and triggers the repair when it is set.
    /// </summary>
    public class CommandMonitor : IMonitorForCommand
    {
        private readonly IRegistryManager registryManager;
        private readonly ITriggerRepair repairTrigger;
        private readonly ITimer timerInstance;
        private readonly ILogger<CommandMonitor> logger;

        private int commandCheckInterval = 60000; //CheckInterval is 1 minute in ms

        public CommandMonitor(ITimerFactory timerFactory, IRegistryManager registryManager, ITriggerRepair repairTrigger, ILogger<CommandMonitor> logger)
        {
            this.registryManager = registryManager;
            this.repairTrigger = repairTrigger;
            this.logger = logger;
            timerInstance = timerFactory.GetInstance(TimerEventInstance.CommandMonitor);
        }

        public bool StartMonitoringRegistryForRepairAction()
        {
            try
            {
                timerInstance.Elapsed += TimerElapsedHandler;
                timerInstance.Start(commandCheckInterval, true);
                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error Occured while Subscribing for repair action monitoring");
            }

            return false;
        }

        public void StopMonitoringRegistryForRepairAction()
        {
            timerInstance.Elapsed -= TimerElapsedHandler;
        }

        public void CheckRegistryForRepairAction()
        {
            try
            {
                if (registryManager.GetValue(Constants.HealthMonitoringRegistryPath, Constants.RepairHub, 0) != 1)
                {
                    return;
                }

                logger.LogInformation("Hub repair requested");
                DeleteRepairRegistry();
                repairTrigger.TriggerRepair();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while checking for a repair action");
            }
        }

        public void DeleteRepairRegistry()
        {
            try
            {
                registryManager.DeleteValue(Constants.HealthMonitoringRegistryPath, Constants.RepairHub, false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to delete the repair request");
            }
        }

        private void TimerElapsedHandler(object sender, ElapsedEventArgs e)
        {
            CheckRegistryForRepairAction();
        }
    }
}
