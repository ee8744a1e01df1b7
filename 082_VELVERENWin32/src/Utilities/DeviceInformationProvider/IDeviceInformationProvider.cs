namespace VELVEREN.Win32.Utilities.DeviceInformationProvider
{
    using VELVEREN.Win32.Agent.Entity.DeviceDetails;
    using EvviNo.Hub.Device.Management.Models;
    using System.Collections.Generic;

    public interface IDeviceInformationProvider
    {
        /// <summary>
        /// Gets the battery object
        /// </summary>
        /// <returns>The collection of Battery objects</returns>
        ICollection<IBattery> GetBatteries();

        /// <summary>
        /// Gets the bios object
        /// </summary>
        /// <returns>The <c>Bios</c> of the device</returns>
        IBios GetBios();

        /// <summary>
        /// Gets the computer system information
        /// </summary>
        /// <returns>Returns the <c>ComputerSystem</c> object</returns>
        IComputerSystem GetComputerSystem();

        /// <summary>
        /// Gets the computer system product information
        /// </summary>
        /// <returns>Returns the <c>ComputerSystemProduct</c> object</returns>
        IComputerSystemProduct GetComputerSystemProduct();

        /// <summary>
        /// Gets the device detail helper
        /// </summary>
        /// <returns>Returns the <c>DeviceDetail</c> object</returns>
        DeviceDetail GetDeviceDetail();

        /// <summary>
        /// Gets the network adapter object
        /// </summary>
        /// <returns>Returns the collection of <c>NetworkAdapter</c> objects</returns>
        ICollection<INetworkAdapter> GetNetworkAdapters();

        /// <summary>
        /// Gets the processor info list
        /// </summary>
        /// <returns>Returns the collection of <c>Processor</c> objects</returns>
        ICollection<IProcessor> GetProcessors();

        /// <summary>
        /// Gets the operating system info
        /// </summary>
        /// <returns>Returns the <c>OperatingSystem</c> object</returns>
        IOperatingSystem GetOperatingSystem();

        /// <summary>
        /// Gets the physical memory information
        /// </summary>
        /// <returns>The collection of <c>PhysicalMemory</c> objects</returns>
        ICollection<IPhysicalMemory> GetPhysicalMemory();
    }
}
