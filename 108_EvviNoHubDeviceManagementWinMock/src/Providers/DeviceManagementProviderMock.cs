/*
 * Answers device-management queries from mock data kept under subkeys of SOFTWARE\LANVAREN\Mocks
 * instead of the live system. Collection getters open one category key, walk its child keys,
 * create a model for each child and let LoadProperties fill it. Single-object getters read either
 * the category key itself or one named or first child. Models built with the manager and a key
 * (battery, disk drive, volume, process, service, TPM) get a key that is left undisposed because
 * they hold it, while other models' keys are disposed after loading. Each registry getter logs any
 * exception and returns the items gathered so far, an empty list or null.
 */
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Device.Management.Providers;
using EvviNo.Hub.Device.Management.WinMock.Extensions;
using System.Threading.Tasks;

namespace EvviNo.Hub.Device.Management.WinMock.Providers
{
    public class DeviceManagementProviderMock : IDeviceManagementProvider
    {
        #region Fields

        /// <summary>
        /// Does every registry open, enumeration, read and write, and is also passed to the models
        /// that keep a key.
        /// </summary>
        private readonly IRegistryManager registryManager;
        /// <summary>
        /// Receives errors from failed mock reads. These errors are logged and never rethrown.
        /// </summary>
        private readonly ILogger<DeviceManagementProviderMock> logger;

        #endregion Fields

        #region Constructors

        public DeviceManagementProviderMock(IRegistryManager registryManager, ILogger<DeviceManagementProviderMock> logger)
        {
            this.registryManager = registryManager;
            this.logger = logger;
        }

        #endregion Constructors

        /// <summary>
        /// Returns one battery per child key of the Battery mock key. A missing category key gives
        /// an empty list, and an exception part way through keeps the batteries added before it.
        /// </summary>
        public ICollection<IBattery> GetBatteries()
        {
            var result = new List<IBattery>();

            try
            {
                var baseKey = registryManager.OpenBaseKey();
                using var collectionKey = registryManager.OpenSubKey(baseKey, @"SOFTWARE\LANVAREN\Mocks\Battery");

                if (collectionKey != null)
                {
                    var keysNames = registryManager.GetSubKeyNames(collectionKey);
                    foreach (var keysName in keysNames)
                    {
                        // This key is not disposed because the Battery keeps it and writes its
                        // SetPowerState and Reset values into it after this method returns.
                        var incomingKey = registryManager.OpenSubKey(collectionKey, keysName, true);
                        if (incomingKey != null)
                        {
                            var battery = new Models.Battery(registryManager, incomingKey);

                            // LoadProperties returns the filled model, and that returned object is
                            // what gets added.
                            result.Add(registryManager.LoadProperties<IBattery>(incomingKey, battery));
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Unable to get or convert mock value.");
            }

            return result;
        }

        /// <summary>
        /// Reads BIOS values straight from the Bios key, not from child keys, so there is at most
        /// one BIOS. The result is null when the key is missing or the load throws.
        /// </summary>
        public IBios GetBios()
        {
            try
            {
                var baseKey = registryManager.OpenBaseKey();
                // Disposing at method end is enough because Bios keeps no key and the load
                // finishes before the return.
                using var collectionKey = registryManager.OpenSubKey(baseKey, @"SOFTWARE\LANVAREN\Mocks\Bios", true);

                if (collectionKey != null)
                {
                    var bios = new Models.Bios();

                    return registryManager.LoadProperties<IBios>(collectionKey, bios);
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Unable to get or convert mock value.");
            }

            return null;
        }

        /// <summary>
        /// Builds one product entry per child key. This model only needs its values copied, so each
        /// child key is disposed.
        /// </summary>
        public ICollection<IComputerSystemProduct> GetComputerSystemProduct()
        {
            var result = new List<IComputerSystemProduct>();

            try
            {
                var baseKey = registryManager.OpenBaseKey();
                using var collectionKey = registryManager.OpenSubKey(baseKey, @"SOFTWARE\LANVAREN\Mocks\ComputerSystemProduct");

                if (collectionKey != null)
                {
                    var keysNames = registryManager.GetSubKeyNames(collectionKey);
                    foreach (var keysName in keysNames)
                    {
                        // Disposed at the end of each loop pass, after LoadProperties has copied
                        // its values into the model.
                        using var incomingKey = registryManager.OpenSubKey(collectionKey, keysName, true);
                        if (incomingKey != null)
                        {
                            var computerSystemProduct = new Models.ComputerSystemProduct();

                            result.Add(registryManager.LoadProperties<IComputerSystemProduct>(incomingKey, computerSystemProduct));
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Unable to get or convert mock value.");
            }

            return result;
        }

        /// <summary>
        /// Follows the same single-key pattern as GetBios: values come from the ComputerSystem key
        /// itself, and null is returned when it is missing or fails to load.
        /// </summary>
        public IComputerSystem GetComputerSystem()
        {
            try
            {
                var baseKey = registryManager.OpenBaseKey();
                using var collectionKey = registryManager.OpenSubKey(baseKey, @"SOFTWARE\LANVAREN\Mocks\ComputerSystem", true);

                if (collectionKey != null)
                {
                    var computerSystem = new Models.ComputerSystem();

                    return registryManager.LoadProperties<IComputerSystem>(collectionKey, computerSystem);
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Unable to get or convert mock value.");
            }

            return null;
        }

        /// <summary>
        /// Lists one disk drive per child key of the DiskDrive mock key. A missing key or an early
        /// failure leaves the list empty or partial.
        /// </summary>
        public ICollection<IDiskDrive> GetDiskDrives()
        {
            var result = new List<IDiskDrive>();

            try
            {
                var baseKey = registryManager.OpenBaseKey();
                using var collectionKey = registryManager.OpenSubKey(baseKey, @"SOFTWARE\LANVAREN\Mocks\DiskDrive");

                if (collectionKey != null)
                {
                    var keysNames = registryManager.GetSubKeyNames(collectionKey);
                    foreach (var keysName in keysNames)
                    {
                        // Left open because the DiskDrive constructor receives this key along with
                        // the manager.
                        var incomingKey = registryManager.OpenSubKey(collectionKey, keysName, true);
                        if (incomingKey != null)
                        {
                            var diskDrive = new Models.DiskDrive(registryManager, incomingKey);

                            result.Add(registryManager.LoadProperties<IDiskDrive>(incomingKey, diskDrive));
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Unable to get or convert mock value.");
            }

            return result;
        }

        /// <summary>
        /// Builds on GetDiskDrives, then has each drive load its partitions and each partition its
        /// logical disks. The inner loop reads AssociatedDiskPartitions only after
        /// LoadDiskPartitions has run for that drive. There is no try/catch here, so exceptions
        /// from these loads reach the caller. An empty drive list returns at once with nothing
        /// loaded.
        /// </summary>
        public ICollection<IDiskDrive> GetDiskDrivesAndAssociates()
        {
            var diskDrives = GetDiskDrives();
            foreach (var diskDrive in diskDrives)
            {
                diskDrive.LoadDiskPartitions();

                foreach (var diskPartition in diskDrive.AssociatedDiskPartitions)
                {
                    diskPartition.LoadAssociatedLogicalDisks();
                }
            }

            return diskDrives;
        }

        /// <summary>
        /// Lists encryptable volumes from the EncryptableVolume mock key. Unlike the other getters,
        /// it calls LoadProperties with the concrete model type rather than an interface.
        /// </summary>
        public ICollection<IEncryptableVolume> GetEncryptableVolumes()
        {
            var valueForReturn = new List<IEncryptableVolume>();

            try
            {
                var baseKey = registryManager.OpenBaseKey();
                using var collectionKey = registryManager.OpenSubKey(baseKey, @"SOFTWARE\LANVAREN\Mocks\EncryptableVolume");

                if (collectionKey != null)
                {
                    var keysNames = registryManager.GetSubKeyNames(collectionKey);
                    foreach (var keysName in keysNames)
                    {
                        // Not disposed, since the EncryptableVolume constructor is given this key.
                        var incomingKey = registryManager.OpenSubKey(collectionKey, keysName, true);
                        if (incomingKey != null)
                        {
                            var encryptableVolume = new Models.EncryptableVolume(registryManager, incomingKey);

                            valueForReturn.Add(registryManager.LoadProperties<Models.EncryptableVolume>(incomingKey, encryptableVolume));
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Unable to get or convert override value.");
            }

            return valueForReturn;
        }

        /// <summary>
        /// Builds one network adapter per child key. These models take no key, so each child key is
        /// disposed after loading.
        /// </summary>
        public ICollection<INetworkAdapter> GetNetworkAdapters()
        {
            var result = new List<INetworkAdapter>();

            try
            {
                var baseKey = registryManager.OpenBaseKey();
                using var collectionKey = registryManager.OpenSubKey(baseKey, @"SOFTWARE\LANVAREN\Mocks\NetworkAdapter");

                if (collectionKey != null)
                {
                    var keysNames = registryManager.GetSubKeyNames(collectionKey);
                    foreach (var keysName in keysNames)
                    {
                        using var incomingKey = registryManager.OpenSubKey(collectionKey, keysName, true);
                        if (incomingKey != null)
                        {
                            var networkAdapter = new Models.NetworkAdapter();

                            result.Add(registryManager.LoadProperties<INetworkAdapter>(incomingKey, networkAdapter));
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Unable to get or convert mock value.");
            }

            return result;
        }

        /// <summary>
        /// Reads operating system values from the OperatingSystem key itself and returns null when
        /// the key is missing or the load throws.
        /// </summary>
        public IOperatingSystem GetOperatingSystem()
        {
            try
            {
                var baseKey = registryManager.OpenBaseKey();
                using var collectionKey = registryManager.OpenSubKey(baseKey, @"SOFTWARE\LANVAREN\Mocks\OperatingSystem", true);

                if (collectionKey != null)
                {
                    var operatingSystem = new Models.OperatingSystem();

                    return registryManager.LoadProperties<IOperatingSystem>(collectionKey, operatingSystem);
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Unable to get or convert mock value.");
            }

            return null;
        }

        /// <summary>
        /// Builds one memory entry per child key of the PhysicalMemory mock key.
        /// </summary>
        public ICollection<IPhysicalMemory> GetPhysicalMemory()
        {
            var result = new List<IPhysicalMemory>();

            try
            {
                var baseKey = registryManager.OpenBaseKey();
                using var collectionKey = registryManager.OpenSubKey(baseKey, @"SOFTWARE\LANVAREN\Mocks\PhysicalMemory");

                if (collectionKey != null)
                {
                    var keysNames = registryManager.GetSubKeyNames(collectionKey);
                    foreach (var keysName in keysNames)
                    {
                        // Uses the two-argument OpenSubKey, unlike the other child keys here.
                        // PhysicalMemory takes no key and only needs its values loaded before
                        // disposal.
                        using var incomingKey = registryManager.OpenSubKey(collectionKey, keysName);
                        if (incomingKey != null)
                        {
                            var physicalMemory = new Models.PhysicalMemory(); 

                            result.Add(registryManager.LoadProperties<IPhysicalMemory>(incomingKey, physicalMemory));
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Unable to get or convert mock value.");
            }

            return result;
        }

        /// <summary>
        /// Uses the decimal text of pid as the child key name, so pid 1234 opens child 1234. A
        /// missing category key, a missing child or a failure each give null.
        /// </summary>
        public IProcess GetProcess(int pid)
        {
            try
            {
                var baseKey = registryManager.OpenBaseKey();
                using var collectionKey = registryManager.OpenSubKey(baseKey, @"SOFTWARE\LANVAREN\Mocks\Process");

                if (collectionKey != null)
                {
                    // Not disposed because the Win32Process keeps this key.
                    var incomingKey = registryManager.OpenSubKey(collectionKey, pid.ToString(), true);
                    if (incomingKey != null)
                    {
                        var process = new Models.Win32Process(registryManager, incomingKey);

                        return registryManager.LoadProperties<IProcess>(incomingKey, process);
                    }
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Unable to get or convert mock value.");
            }

            return null;

        }

        /// <summary>
        /// Returns every child of the Process key whatever its name, so it also includes entries
        /// that GetProcess would look up by pid.
        /// </summary>
        public ICollection<IProcess> GetProcesses()
        {
            var result = new List<IProcess>();

            try
            {
                var baseKey = registryManager.OpenBaseKey();
                using var collectionKey = registryManager.OpenSubKey(baseKey, @"SOFTWARE\LANVAREN\Mocks\Process");

                if (collectionKey != null)
                {
                    var keysNames = registryManager.GetSubKeyNames(collectionKey);
                    foreach (var keysName in keysNames)
                    {
                        var incomingKey = registryManager.OpenSubKey(collectionKey, keysName, true);
                        if (incomingKey != null)
                        {
                            // The model gets the still-open key, so that key stays open after the
                            // loop moves on.
                            var process = new Models.Win32Process(registryManager, incomingKey); 

                            result.Add(registryManager.LoadProperties<IProcess>(incomingKey, process));
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Unable to get or convert mock value.");
            }

            return result;
        }

        /// <summary>
        /// Uses only the first child name that enumeration yields. Which child that is depends on
        /// the order GetSubKeyNames returns.
        /// </summary>
        public IProcessor GetProcessor()
        {
            try
            {
                var baseKey = registryManager.OpenBaseKey();
                using var collectionKey = registryManager.OpenSubKey(baseKey, @"SOFTWARE\LANVAREN\Mocks\Processor");

                if (collectionKey != null)
                {
                    // FirstOrDefault gives null when there are no child keys, and the
                    // IsNullOrEmpty check turns that case into a null result.
                    var name = registryManager.GetSubKeyNames(collectionKey).FirstOrDefault();
                    if (!string.IsNullOrEmpty(name))
                    {
                        using var incomingKey = registryManager.OpenSubKey(collectionKey, name, true);
                        if (incomingKey != null)
                        {
                            var processor = new Models.Processor();

                            return registryManager.LoadProperties<IProcessor>(incomingKey, processor);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Unable to get or convert mock value.");
            }

            return null;
        }

        /// <summary>
        /// Reads the same Processor key as GetProcessor but returns a model for every child key,
        /// not just the first.
        /// </summary>
        public ICollection<IProcessor> GetProcessors()
        {
            var result = new List<IProcessor>();

            try
            {
                var baseKey = registryManager.OpenBaseKey();
                using var collectionKey = registryManager.OpenSubKey(baseKey, @"SOFTWARE\LANVAREN\Mocks\Processor");

                if (collectionKey != null)
                {
                    var keysNames = registryManager.GetSubKeyNames(collectionKey);
                    foreach (var keysName in keysNames)
                    {
                        using var incomingKey = registryManager.OpenSubKey(collectionKey, keysName, true);
                        if (incomingKey != null)
                        {
                            var processor = new Models.Processor();

                            result.Add(registryManager.LoadProperties<IProcessor>(incomingKey, processor));
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Unable to get or convert mock value.");
            }

            return result;
        }

        /// <summary>
        /// Builds one product per child key of the Product mock key and disposes each child key
        /// after its values are loaded.
        /// </summary>
        public ICollection<IProduct> GetProducts()
        {
            var result = new List<IProduct>();

            try
            {
                var baseKey = registryManager.OpenBaseKey();
                using var collectionKey = registryManager.OpenSubKey(baseKey, @"SOFTWARE\LANVAREN\Mocks\Product");

                if (collectionKey != null)
                {
                    var keysNames = registryManager.GetSubKeyNames(collectionKey);
                    foreach (var keysName in keysNames)
                    {
                        using var incomingKey = registryManager.OpenSubKey(collectionKey, keysName, true);
                        if (incomingKey != null)
                        {
                            var product = new Models.Product();

                            result.Add(registryManager.LoadProperties<IProduct>(incomingKey, product));
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Unable to get or convert mock value.");
            }

            return result;
        }

        /// <summary>
        /// Runs GetProducts on a thread-pool thread. Because GetProducts catches its own
        /// exceptions, registry failures give a completed task with an empty or partial list rather
        /// than a faulted one.
        /// </summary>
        public Task<ICollection<IProduct>> GetProductsAsync()
        {
            return Task.Run(() => { return GetProducts(); });
        }

        /// <summary>
        /// Opens the child key whose name equals the service name passed in. It returns null when
        /// there is no such child or the load throws.
        /// </summary>
        public IService GetService(string name)
        {
            try
            {
                var baseKey = registryManager.OpenBaseKey();
                using var collectionKey = registryManager.OpenSubKey(baseKey, @"SOFTWARE\LANVAREN\Mocks\Service");

                if (collectionKey != null)
                {
                    // Not disposed because the Service keeps this key.
                    var incomingKey = registryManager.OpenSubKey(collectionKey, name, true);
                    if (incomingKey != null)
                    {
                        var service = new Models.Service(registryManager, incomingKey);

                        return registryManager.LoadProperties<IService>(incomingKey, service);
                    }
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Unable to get or convert mock value.");
            }

            return null;
        }

        /// <summary>
        /// Lists every child of the Service key, giving each Service its own open key.
        /// </summary>
        public ICollection<IService> GetServices()
        {
            var result = new List<IService>();

            try
            {
                var baseKey = registryManager.OpenBaseKey();
                using var collectionKey = registryManager.OpenSubKey(baseKey, @"SOFTWARE\LANVAREN\Mocks\Service");

                if (collectionKey != null)
                {
                    var keysNames = registryManager.GetSubKeyNames(collectionKey);
                    foreach (var keysName in keysNames)
                    {
                        var incomingKey = registryManager.OpenSubKey(collectionKey, keysName, true);
                        if (incomingKey != null)
                        {
                            var service = new Models.Service(registryManager, incomingKey); 

                            result.Add(registryManager.LoadProperties<IService>(incomingKey, service));
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Unable to get or convert mock value.");
            }

            return result;
        }

        /// <summary>
        /// Same thread-pool wrapping as GetProductsAsync, so registry errors are logged inside
        /// GetServices rather than surfacing through the task.
        /// </summary>
        public Task<ICollection<IService>> GetServicesAsync()
        {
            return Task.Run(() => { return GetServices(); });
        }

        /// <summary>
        /// Loads the TPM from the Tpm key itself and returns null when it is missing or fails.
        /// </summary>
        public ITpm GetTpm()
        {
            try
            {
                var baseKey = registryManager.OpenBaseKey();
                // Unlike the other single-object getters, this key is not in a using block because
                // the Tpm model is given this category key directly.
                var collectionKey = registryManager.OpenSubKey(baseKey, @"SOFTWARE\LANVAREN\Mocks\Tpm", true);

                if (collectionKey != null)
                {
                    var tpm = new Models.Tpm(registryManager, collectionKey);

                    return registryManager.LoadProperties<ITpm>(collectionKey, tpm);
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Unable to get or convert mock value.");
            }

            return null;
        }
    }
}
