using System;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Entity;
using EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Interface;

namespace EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Implementation
{
    /// <summary>
    /// Runs the health monitor: removes the legacy monitor, sets its own service's recovery
    /// properties, prepares the shadow and maintenance copies and the recovery job, then watches
    /// the agent service and the repair request.
    /// </summary>
    public class HealthMonitoringBusiness : IHealthMonitoringBusiness
    {
        private readonly ILegacyHealthMonitoringCleaner legacyHealthMonitoringCleaner;
        private readonly ISetUpServiceProperties setUpServiceProperties;
        private readonly ISetupMaintenanceOperation setupMaintenance;
        private readonly IMonitorService serviceMonitor;
        private readonly IMonitorForCommand commandMonitor;
        private readonly ILogger<HealthMonitoringBusiness> logger;

        public HealthMonitoringBusiness(ILegacyHealthMonitoringCleaner legacyHealthMonitoringCleaner, ISetUpServiceProperties setUpServiceProperties,
            ISetupMaintenanceOperation setupMaintenance, IMonitorService serviceMonitor, IMonitorForCommand commandMonitor, ILogger<HealthMonitoringBusiness> logger)
        {
            this.legacyHealthMonitoringCleaner = legacyHealthMonitoringCleaner;
            this.setUpServiceProperties = setUpServiceProperties;
            this.setupMaintenance = setupMaintenance;
            this.serviceMonitor = serviceMonitor;
            this.commandMonitor = commandMonitor;
            this.logger = logger;
        }

        public void StartHealthMonitoring()
        {
            legacyHealthMonitoringCleaner.CleanUpLegacyService();

            try
            {
                setUpServiceProperties.ModifyServiceProperties();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to set up Health Monitoring service properties");
            }

            setupMaintenance.SetupShadowFolder();
            setupMaintenance.SetupMaintenanceFolder();
            setupMaintenance.SetupMaintenanceJob(Constants.TaskSchedulerJobName);

            var serviceMonitoring = serviceMonitor.StartServiceMonitoring();
            var commandMonitoring = commandMonitor.StartMonitoringRegistryForRepairAction();
            logger.LogInformation("Health Monitoring started. Service monitoring: {serviceMonitoring}, repair monitoring: {commandMonitoring}", serviceMonitoring, commandMonitoring);
        }

        public void StopHealthMonitoring()
        {
            serviceMonitor.StopMonitoringService();
            commandMonitor.StopMonitoringRegistryForRepairAction();
            logger.LogInformation("Health Monitoring stopped");
        }
    }
}
