using System;
using System.Collections.Generic;
using Microsoft.Win32;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Device.Management.WinMock.Extensions;
using VELVEREN.Win32.Utilities.RegistryManager;

namespace EvviNo.Hub.Device.Management.WinMock.Models
{
    public class DiskPartition : ModelBase, IDiskPartition, IReportToConsole
    {
        private readonly IRegistryManager registryManager;
        private readonly RegistryKey key;

        public DiskPartition(IRegistryManager registryManager, RegistryKey key)
        {
            this.registryManager = registryManager;
            this.key = key;
        }

        public ICollection<ILogicalDisk> AssociatedLogicalDisks { get; private set; }
        public ushort Access { get; set; }
        public ulong BlockSize { get; set; }
        public bool Bootable { get; set; }
        public bool BootPartition { get; set; }
        public uint DiskIndex { get; set; }
        public string ErrorMethodology { get; set; }
        public uint HiddenSectors { get; set; }
        public uint Index { get; set; }
        public ulong NumberOfBlocks { get; set; }
        public bool PrimaryPartition { get; set; }
        public string Purpose { get; set; }
        public bool RewritePartition { get; set; }
        public ulong Size { get; set; }
        public ulong StartingOffset { get; set; }
        public string Type { get; set; }

        /// <summary>
        /// Each subkey of the partition's key is one of its logical disks.
        /// </summary>
        public ICollection<ILogicalDisk> GetLogicalDisks() => registryManager.LoadSubKeys<ILogicalDisk>(key, subKey => new LogicalDisk(registryManager, subKey));

        public void LoadAssociatedLogicalDisks() => AssociatedLogicalDisks = GetLogicalDisks();

        public uint Reset()
        {
            registryManager.SetValue(key, "Reset", true);

            return 0;
        }

        public uint SetPowerState(ushort powerState, DateTime time)
        {
            registryManager.SetValue(key, "powerState", powerState);
            registryManager.SetValue(key, "time", time);

            return 0;
        }

        public string ReportToConsole() => Name;
    }
}
