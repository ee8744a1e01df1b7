using System;
using System.Collections.Generic;
using System.Linq;
using EvviNo.Hub.Device.Management.Providers;
using VELVEREN.Win32.Agent.Entity.Diagnostic.Enums;
using VELVEREN.Win32.Agent.Entity.Diagnostic.Response;

namespace EvviNo.WUA.Diagnostic.Business.DeviceStatus.Helper
{
    /// <summary>
    /// Reports the state of the named Windows services, read from the device's service list: one
    /// entry per requested service, keyed by the name asked for.
    /// </summary>
    public class WindowsServiceStatus : IWindowsServiceStatus
    {
        private readonly IDeviceManagementProvider deviceManagementProvider;

        public WindowsServiceStatus(IDeviceManagementProvider deviceManagementProvider)
        {
            this.deviceManagementProvider = deviceManagementProvider;
        }

        public Dictionary<string, List<StatusMessage>> GetServiceStatus(List<string> services)
        {
            var deviceServices = this.deviceManagementProvider.GetServices();
            var result = new Dictionary<string, List<StatusMessage>>();
            foreach (var serviceName in services)
            {
                var service = deviceServices?.FirstOrDefault(s => string.Equals(s.Name, serviceName, StringComparison.OrdinalIgnoreCase));
                result[serviceName] = service == null
                    ? new List<StatusMessage> { new StatusMessage { Text = "Not installed", MessageType = MessageType.Text } }
                    : new List<StatusMessage>
                    {
                        new StatusMessage { Text = $"State: {service.State}", MessageType = MessageType.Text },
                        new StatusMessage { Text = $"Start mode: {service.StartMode}", MessageType = MessageType.Text },
                    };
            }

            return result;
        }
    }
}
