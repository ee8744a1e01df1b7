using System;
using System.Collections.Generic;
using System.Linq;
using VELVEREN.Win32.Agent.Entity.DeviceDetails;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Device.Management.Providers;

namespace VELVEREN.Win32.Utilities.DeviceInformationProvider
{
    /// <summary>
    /// Provides methods to access device information.
    /// </summary>
    public class DeviceInformationProvider : IDeviceInformationProvider
    {
        private readonly IDeviceInformationHelper deviceInformationHelper;
        private readonly IDeviceManagementProvider deviceManagementProvider;
        private readonly IHardwareDeviceIdHelper hardwareDeviceIdHelper;
        private readonly IRegistryManager registryManager;

        /// <summary>
        /// initializes the instance of the device intormation provider class.
        /// </summary>
        /// <param name="hardwareDeviceIdHelper"></param>
        /// <param name="deviceManagementProvider"></param>
        /// <param name="registryManager"></param>
        /// <param name="deviceInformationHelper"></param>
        public DeviceInformationProvider(IHardwareDeviceIdHelper hardwareDeviceIdHelper, IDeviceManagementProvider deviceManagementProvider, IRegistryManager registryManager, IDeviceInformationHelper deviceInformationHelper)
        {
            this.hardwareDeviceIdHelper = hardwareDeviceIdHelper;
            this.deviceManagementProvider = deviceManagementProvider;
            this.registryManager = registryManager;
            this.deviceInformationHelper = deviceInformationHelper;
        }

        /// <summary>
        /// Gets the batteries information of the device.
        /// </summary>
        /// <returns></returns>
        public ICollection<IBattery> GetBatteries()
        {
            return deviceManagementProvider.GetBatteries();
        }

        /// <summary>
        /// Gets the bios information of the device.
        /// </summary>
        /// <returns></returns>
        public IBios GetBios()
        {
            return deviceManagementProvider.GetBios();
        }

        /// <summary>
        /// Gets the computer system information of the device.
        /// </summary>
        /// <returns></returns>
        public IComputerSystem GetComputerSystem()
        {
            return deviceManagementProvider.GetComputerSystem();
        }

        /// <summary>
        /// Gets the computer system product information of the device.
        /// </summary>
        /// <returns></returns>
        public IComputerSystemProduct GetComputerSystemProduct()
        {
            return deviceManagementProvider.GetComputerSystemProduct().FirstOrDefault();
        }

        /// <summary>
        /// Gets the device detail information of the device.
        /// </summary>
        /// <returns></returns>
        public DeviceDetail GetDeviceDetail()
        {
            IBios bios = deviceManagementProvider.GetBios();
            int licensingInfo = deviceInformationHelper.GetProductIdNumber();
            string osName = registryManager.GetLocalMachineRegistrySettingValue("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "ProductName");
            string modelName = registryManager.GetLocalMachineRegistrySettingValue("HARDWARE\\DESCRIPTION\\System\\BIOS", "SystemProductName");
            string osVersionDisplayName = registryManager.GetLocalMachineRegistrySettingValue("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "DisplayVersion");
            string deviceReportedName = deviceInformationHelper.GetMachineName() ?? string.Empty;
            string serialNumber = bios?.SerialNumber ?? string.Empty;
            string hardwareIdentifier = hardwareDeviceIdHelper.GetOmadmHardwareDeviceId() ?? string.Empty;
            var getSageWin32 = GetOperatingSystem();
            var deviceDetail = new DeviceDetail
            {
                LicensingInfo = licensingInfo,
                DeviceModelName = modelName,
                DeviceReportedName = deviceReportedName,
                HardwareIdentifier = hardwareIdentifier,
                OperatingSystemName = osName,
                OsVersion = Environment.OSVersion.Version.ToString(),
                SerialNumber = serialNumber,
                OsDisplayName = getSageWin32?.Caption,
                OsVersionDisplayName = osVersionDisplayName
            };
            return deviceDetail;
        }

        /// <summary>
        /// Gets the network adapters of the device.
        /// </summary>
        /// <returns></returns>
        public ICollection<INetworkAdapter> GetNetworkAdapters()
        {
            return deviceManagementProvider.GetNetworkAdapters();
        }

        /// <summary>
        /// Gets the processors of the device.
        /// </summary>
        /// <returns></returns>
        public ICollection<IProcessor> GetProcessors()
        {
            return deviceManagementProvider.GetProcessors();
        }

        /// <summary>
        /// Gets the operating system information of the device.
        /// </summary>
        /// <returns></returns>
        public IOperatingSystem GetOperatingSystem()
        {
            return deviceManagementProvider.GetOperatingSystem();
        }

        /// <summary>
        /// Gets the physical memory of the device.
        /// </summary>
        /// <returns></returns>
        public ICollection<IPhysicalMemory> GetPhysicalMemory()
        {
            return deviceManagementProvider.GetPhysicalMemory();
        }
    }
}
