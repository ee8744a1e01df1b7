/*
 * Declares the single entry point that hands out the models. It returns one object each for the
 * BIOS, computer system, operating system, processor and TPM, and collections for the rest. It
 * looks up a single process by pid and a single service by name, and offers asynchronous variants
 * only for products and services.
 */
using EvviNo.Hub.Device.Management.Models;

namespace EvviNo.Hub.Device.Management.Providers
{
    public interface IDeviceManagementProvider
    {
        ICollection<IBattery> GetBatteries();
        IBios GetBios();
        /// <summary>
        /// Unlike GetComputerSystem, this returns a collection, so callers must handle zero or
        /// several entries.
        /// </summary>
        ICollection<IComputerSystemProduct> GetComputerSystemProduct();
        IComputerSystem GetComputerSystem();
        ICollection<IDiskDrive> GetDiskDrives();
        /// <summary>
        /// This returns the same ICollection&lt;IDiskDrive&gt; type as GetDiskDrives, so the result
        /// type alone does not tell the two calls apart.
        /// </summary>
        ICollection<IDiskDrive> GetDiskDrivesAndAssociates();
        ICollection<IEncryptableVolume> GetEncryptableVolumes();
        ICollection<INetworkAdapter> GetNetworkAdapters();
        IOperatingSystem GetOperatingSystem();
        ICollection<IPhysicalMemory> GetPhysicalMemory();
        ICollection<IProcess> GetProcesses();
        /// <summary>
        /// GetProcess takes an int pid while IProcess.ProcessId is a uint, so looking a process up
        /// again from that property needs a cast.
        /// </summary>
        IProcess GetProcess(int pid);
        IProcessor GetProcessor();
        ICollection<IProcessor> GetProcessors();
        ICollection<IProduct> GetProducts();
        Task<ICollection<IProduct>> GetProductsAsync();
        ICollection<IService> GetServices();
        IService GetService(string name);
        Task<ICollection<IService>> GetServicesAsync();
        ITpm GetTpm();
    }
}
