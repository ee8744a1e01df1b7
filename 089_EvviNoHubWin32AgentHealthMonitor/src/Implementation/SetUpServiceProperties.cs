/*
 * Applies settings to the health-monitoring service. Outside an interactive session it sets the
 * service's restart failure action and its permissions. In every case it then restricts access to
 * the recovery install folder.
 */
using System;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.FileAction;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.SecurityManager;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Entity;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Entity.Service;
using EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Interface;

namespace EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Implementation
{
    public class SetUpServiceProperties : ISetUpServiceProperties
    {
        private readonly IServiceInstallHelper serviceInstallHelper;
        private readonly IFileSystemAccessController fileSystemAccessController;
        private readonly IPerformFileActions fileActions;

        public SetUpServiceProperties(IServiceInstallHelper serviceInstallHelper, IFileSystemAccessController fileSystemAccessController, IPerformFileActions fileActions)
        {
            this.serviceInstallHelper = serviceInstallHelper;
            this.fileSystemAccessController = fileSystemAccessController;
            this.fileActions = fileActions;
        }

        public void ModifyServiceProperties()
        {
            var serviceController = serviceInstallHelper;
            // The service-control steps run only when the process is not interactive, for example
            // when started as a service. A console run skips them but still restricts the folder.
            if (!Environment.UserInteractive)
            {
                serviceController.SetServiceProperties(Constants.HealthMonitoringServiceName, ScActionType.Restart, Constants.ServiceFolder, Constants.HealthMonitoringServiceProcessName);
                // Passes false, the same as the parameter's default, so no write access is
                // granted.
                serviceController.SetServicePermissions(Constants.HealthMonitoringServiceName, false);
            }

            fileSystemAccessController.RestrictAccessPermission(fileActions.GetRecoveryServiceInstallLocation());
        }
    }
}
