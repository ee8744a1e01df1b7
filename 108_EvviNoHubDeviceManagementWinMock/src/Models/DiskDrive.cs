using System;
using System.Collections.Generic;
using Microsoft.Win32;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Device.Management.WinMock.Extensions;
using VELVEREN.Win32.Utilities.RegistryManager;

namespace EvviNo.Hub.Device.Management.WinMock.Models
{
    /// <summary>
    /// Loaded from a subkey of Mocks\DiskDrive. Its partitions sit in subkeys of that key, and their
    /// logical disks in subkeys of the partition keys.
    /// </summary>
    public class DiskDrive : ModelBase, IDiskDrive, IReportToConsole
    {
        private readonly IRegistryManager registryManager;
        private readonly RegistryKey key;

        public DiskDrive(IRegistryManager registryManager, RegistryKey key)
        {
            this.registryManager = registryManager;
            this.key = key;
        }

        public ICollection<IDiskPartition> AssociatedDiskPartitions { get; private set; }
        public uint BytesPerSector { get; set; }
        public ushort[] Capabilities { get; set; }
        public string[] CapabilityDescriptions { get; set; }
        public string CompressionMethod { get; set; }
        public ulong DefaultBlockSize { get; set; }
        public string ErrorMethodology { get; set; }
        public string FirmwareRevision { get; set; }
        public uint Index { get; set; }
        public string InterfaceType { get; set; }
        public string Manufacturer { get; set; }
        public ulong MaxBlockSize { get; set; }
        public ulong MaxMediaSize { get; set; }
        public bool MediaLoaded { get; set; }
        public string MediaType { get; set; }
        public ulong MinBlockSize { get; set; }
        public string Model { get; set; }
        public bool NeedsCleaning { get; set; }
        public uint NumberOfMediaSupported { get; set; }
        public uint Partitions { get; set; }
        public uint SCSIBus { get; set; }
        public ushort SCSILogicalUnit { get; set; }
        public ushort SCSIPort { get; set; }
        public ushort SCSITargetId { get; set; }
        public uint SectorsPerTrack { get; set; }
        public string SerialNumber { get; set; }
        public uint Signature { get; set; }
        public ulong Size { get; set; }
        public ulong TotalCylinders { get; set; }
        public uint TotalHeads { get; set; }
        public ulong TotalSectors { get; set; }
        public ulong TotalTracks { get; set; }
        public uint TracksPerCylinder { get; set; }

        /// <summary>
        /// Each subkey of the drive's key is one of its partitions.
        /// </summary>
        public ICollection<IDiskPartition> GetAssociatedPartitions() => registryManager.LoadSubKeys<IDiskPartition>(key, subKey => new DiskPartition(registryManager, subKey));

        public void LoadDiskPartitions() => AssociatedDiskPartitions = GetAssociatedPartitions();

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

        public string ReportToConsole() => $"Win32_DiskDrive.DeviceID=\"{DeviceID}\"";
    }
}
