/*
 * Reads Windows hardware and software inventory by running WQL queries over a local CIM session
 * and wrapping each returned CimInstance in a model object. Each query runs in its own session
 * from CimSession.Create(null), which is disposed before the method returns, so no session is
 * shared between calls and the methods can be called in any order. Collection methods return a
 * list that is empty when the query yields no rows. Single-object methods take the first row and
 * return null when there is none. The models keep their CimInstance, which lets methods such as
 * Battery.SetPowerState open a fresh session later and invoke CIM methods on that instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Management.Infrastructure;
using EvviNo.Hub.Device.Management.Models;

namespace EvviNo.Hub.Device.Management.Providers
{
    [ExcludeFromCodeCoverage]
    public class DeviceManagementProvider : IDeviceManagementProvider
    {
        /// <summary>
        /// This is the WMI namespace that holds the Win32_* classes. GetTpm appends a suffix to it,
        /// while GetEncryptableVolumes writes its namespace out in full.
        /// </summary>
        private const string CimRoot = @"root\CIMV2";
        /// <summary>
        /// Query dialect name passed with every QueryInstances call.
        /// </summary>
        private const string Wql = "WQL";

        /// <summary>
        /// Returns one IBattery per Win32_Battery row and adds to the list whatever LoadProperties
        /// returns for the new model. A machine with no battery gets an empty list, not null.
        /// </summary>
        public ICollection<IBattery> GetBatteries()
        {
            var items = new List<IBattery>();
            using (var cim = CimSession.Create(null))
            {
                var instances = cim.QueryInstances(CimRoot, Wql, "SELECT * FROM Win32_Battery");
                foreach (var instance in instances)
                {
                    var item = new Battery(instance);
                    items.Add(instance.LoadProperties<IBattery>(item));
                }
            }
            return items;
        }

        /// <summary>
        /// Returns the first Win32_Bios row as a Bios, or null when the query gives no rows. Unlike
        /// most collection methods, the model object itself is returned and the LoadProperties
        /// result is not used.
        /// </summary>
        public IBios GetBios()
        {
            using (var cim = CimSession.Create(null))
            {
                var instances = cim.QueryInstances(CimRoot, Wql, "SELECT * FROM Win32_Bios");
                if (instances != null && instances.Count() > 0)
                {
                    var instance = instances.FirstOrDefault();
                    var item = new Bios(instance);
                    instance.LoadProperties<IBios>(item);
                    return item;
                }
            }
            return null;
        }

        public ICollection<IComputerSystemProduct> GetComputerSystemProduct()
        {
            var items = new List<IComputerSystemProduct>();
            using (var cim = CimSession.Create(null))
            {
                var instances = cim.QueryInstances(CimRoot, Wql, "SELECT * FROM Win32_ComputerSystemProduct");
                foreach (var instance in instances)
                {
                    var item = new ComputerSystemProduct(instance);
                    items.Add(instance.LoadProperties<IComputerSystemProduct>(item));
                }
            }
            return items;
        }

        /// <summary>
        /// Only the first Win32_ComputerSystem row is used. The null-conditional operator also
        /// covers a null result from QueryInstances, and both an empty result and a null result end
        /// in the null return.
        /// </summary>
        public IComputerSystem GetComputerSystem()
        {
            using (var cim = CimSession.Create(null))
            {
                var instances = cim.QueryInstances(CimRoot, Wql, "SELECT * FROM Win32_ComputerSystem");
                var instance = instances?.FirstOrDefault();
                if (instance != null)
                {
                    var item = new ComputerSystem(instance);
                    instance.LoadProperties<IComputerSystem>(item);
                    return item;
                }
            }
            return null;
        }

        public ICollection<IDiskDrive> GetDiskDrives()
        {
            var items = new List<IDiskDrive>();
            using (var cim = CimSession.Create(null))
            {
                var instances = cim.QueryInstances(CimRoot, Wql, "SELECT * FROM Win32_DiskDrive");
                foreach (var instance in instances)
                {
                    var item = new DiskDrive(instance);
                    items.Add(instance.LoadProperties<IDiskDrive>(item));
                }
            }
            return items;
        }

        /// <summary>
        /// Extends GetDiskDrives by calling LoadDiskPartitions on every drive and
        /// LoadAssociatedLogicalDisks on every partition found, then returns the same collection.
        /// No session is opened here; the drive query runs inside GetDiskDrives.
        /// </summary>
        public ICollection<IDiskDrive> GetDiskDrivesAndAssociates()
        {
            ICollection<IDiskDrive> diskDrives = GetDiskDrives();
            foreach (var diskDrive in diskDrives)
            {
                // load associated disk partitions and logical disks
                diskDrive.LoadDiskPartitions();
                // AssociatedDiskPartitions is read only after LoadDiskPartitions has run on this
                // drive, so that call has to stay before the loop.
                foreach (var partition in diskDrive.AssociatedDiskPartitions)
                {
                    partition.LoadAssociatedLogicalDisks();
                }
            }
            return diskDrives;
        }

        public ICollection<IEncryptableVolume> GetEncryptableVolumes()
        {
            var items = new List<IEncryptableVolume>();
            using (var cim = CimSession.Create(null))
            {
                // Win32_EncryptableVolume is queried in its own namespace below root\CIMV2,
                // written out in full here rather than built from CimRoot.
                var instances = cim.QueryInstances(@"root\CIMV2\Security\MicrosoftVolumeEncryption", Wql, "SELECT * FROM Win32_EncryptableVolume");
                foreach (var instance in instances)
                {
                    var item = new EncryptableVolume(instance);
                    items.Add(instance.LoadProperties<IEncryptableVolume>(item));
                }
            }
            return items;
        }

        public ICollection<INetworkAdapter> GetNetworkAdapters()
        {
            var items = new List<INetworkAdapter>();
            using (var cim = CimSession.Create(null))
            {
                var instances = cim.QueryInstances(CimRoot, Wql, "SELECT * FROM Win32_NetworkAdapter");
                foreach (var instance in instances)
                {
                    var item = new NetworkAdapter(instance);
                    items.Add(instance.LoadProperties<INetworkAdapter>(item));
                }
            }
            return items;
        }

        public IOperatingSystem GetOperatingSystem()
        {
            using (var cim = CimSession.Create(null))
            {
                var instances = cim.QueryInstances(CimRoot, Wql, "SELECT * FROM Win32_OperatingSystem");
                var instance = instances?.FirstOrDefault();
                if (instance != null)
                {
                    var item = new Models.OperatingSystem(instance);
                    instance.LoadProperties<IOperatingSystem>(item);
                    return item;
                }
            }
            return null;
        }

        public ICollection<IPhysicalMemory> GetPhysicalMemory()
        {
            var items = new List<IPhysicalMemory>();
            using (var cim = CimSession.Create(null))
            {
                var instances = cim.QueryInstances(CimRoot, Wql, "SELECT * FROM Win32_PhysicalMemory");
                foreach (var instance in instances)
                {
                    var item = new PhysicalMemory(instance);
                    items.Add(instance.LoadProperties<IPhysicalMemory>(item));
                }
            }
            return items;
        }

        /// <summary>
        /// Looks up one process by its numeric id. It returns null when no row matches, for example
        /// when the process has already exited.
        /// </summary>
        public IProcess GetProcess(int pid)
        {
            using (var cim = CimSession.Create(null))
            {
                // pid is an int, so the text between the quotes can only be an optional minus sign
                // and digits. For example, pid 4 gives ProcessID = '4'.
                var instances = cim.QueryInstances(CimRoot, Wql, $"Select * from Win32_Process Where ProcessID = '{pid}'");
                var instance = instances.FirstOrDefault();
                if (instance != null)
                {
                    var item = new Win32Process(instance);
                    instance.LoadProperties<IProcess>(item);
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the list once from the Win32_Process rows at query time. Processes that start or
        /// end afterwards are not reflected in the returned list.
        /// </summary>
        public ICollection<IProcess> GetProcesses()
        {
            var items = new List<IProcess>();
            using (var cim = CimSession.Create(null))
            {
                var instances = cim.QueryInstances(CimRoot, Wql, "SELECT * FROM Win32_Process");
                foreach (var instance in instances)
                {
                    var item = new Win32Process(instance);
                    items.Add(instance.LoadProperties<IProcess>(item));
                }
            }
            return items;
        }

        /// <summary>
        /// Returns only the first Win32_Processor row, so any further processor rows are dropped;
        /// GetProcessors returns all of them.
        /// </summary>
        public IProcessor GetProcessor()
        {
            using (var cim = CimSession.Create(null))
            {
                var instances = cim.QueryInstances(CimRoot, Wql, "SELECT * FROM Win32_Processor");
                var instance = instances?.FirstOrDefault();
                if (instance != null)
                {
                    var item = new Processor(instance);
                    instance.LoadProperties<IProcessor>(item);
                    return item;
                }
            }
            return null;
        }

        public ICollection<IProcessor> GetProcessors()
        {
            // Unlike the other collection methods, this one adds the Processor model itself, and
            // the value LoadProperties returns is ignored.
            IList<IProcessor> items = new List<IProcessor>();
            using (var cim = CimSession.Create(null))
            {
                var instances = cim.QueryInstances(CimRoot, Wql, "SELECT * FROM Win32_Processor");
                foreach (var instance in instances)
                {
                    var item = new Processor(instance);
                    instance.LoadProperties<IProcessor>(item);
                    items.Add(item);
                }
            }
            return items;
        }

        /// <summary>
        /// Each Win32_Product row becomes one Product model, and an empty list is returned when
        /// there are none.
        /// </summary>
        public ICollection<IProduct> GetProducts()
        {
            var items = new List<IProduct>();
            using (var cim = CimSession.Create(null))
            {
                var instances = cim.QueryInstances(CimRoot, Wql, "SELECT * FROM Win32_Product");
                foreach (var instance in instances)
                {
                    var item = new Product(instance);
                    items.Add(instance.LoadProperties<IProduct>(item));
                }
            }
            return items;
        }

        /// <summary>
        /// Runs GetProducts on a thread-pool thread through Task.Run, so the caller's thread is not
        /// held while the query runs. The query and its result are the same as in the synchronous
        /// call.
        /// </summary>
        public Task<ICollection<IProduct>> GetProductsAsync()
        {
            return Task.Run(() =>
            {
                return GetProducts();
            });
        }

        /// <summary>
        /// Returns the service whose NAME equals the given name, or null when no service matches.
        /// </summary>
        public IService GetService(string name)
        {
            using (var cim = CimSession.Create(null))
            {
                // Backslashes are doubled before quotes are escaped. In the other order, the
                // backslash just placed in front of each quote would be doubled again. For
                // example, my"svc becomes my\"svc and a\b becomes a\\b. A null name stays null,
                // and interpolation then writes empty quotes.
                var escapedName = name?.Replace("\\", "\\\\").Replace("\"", "\\\"");
                // The escaped value is placed inside double quotes, which is why double quotes and
                // backslashes are the characters escaped above.
                var instances = cim.QueryInstances(CimRoot, Wql, $"SELECT * FROM Win32_Service WHERE NAME = \"{escapedName}\"");
                var instance = instances?.FirstOrDefault();
                if (instance != null)
                {
                    var item = new Service(instance);
                    instance.LoadProperties<IService>(item);
                    return item;
                }
            }
            return null;
        }

        public ICollection<IService> GetServices()
        {
            var items = new List<IService>();
            using (var cim = CimSession.Create(null))
            {
                var instances = cim.QueryInstances(CimRoot, Wql, "SELECT * FROM Win32_Service");
                foreach (var instance in instances)
                {
                    var item = new Service(instance);
                    items.Add(instance.LoadProperties<IService>(item));
                }
            }
            return items;
        }

        /// <summary>
        /// Same thread-pool wrapper as GetProductsAsync, applied to GetServices.
        /// </summary>
        public Task<ICollection<IService>> GetServicesAsync()
        {
            return Task.Run(() =>
            {
                return GetServices();
            });
        }

        /// <summary>
        /// Returns the first Win32_Tpm instance, or null when the query gives none.
        /// </summary>
        public ITpm GetTpm()
        {
            using (var cim = CimSession.Create(null))
            {
                // CimRoot plus this suffix gives root\CIMV2\Security\MicrosoftTpm.
                var instances = cim.QueryInstances(CimRoot + @"\Security\MicrosoftTpm", Wql, "SELECT * FROM Win32_Tpm");
                var instance = instances?.FirstOrDefault();
                if (instance != null)
                {
                    var item = new Tpm(instance);
                    instance.LoadProperties<ITpm>(item);
                    return item;
                }
            }
            return null;
        }
    }
}
