using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Management.Infrastructure;

namespace EvviNo.Hub.Device.Management.Models
{
    [ExcludeFromCodeCoverage]
    public class DiskDrive : IDiskDrive, IReportToConsole
    {
        private readonly CimInstance cimInstance;

        internal DiskDrive(CimInstance cimInstance) => this.cimInstance = cimInstance;

        #region IDiskDrive

        public ICollection<IDiskPartition> AssociatedDiskPartitions { get; private set; }
        public ushort Availability { get; set; }
        public uint BytesPerSector { get; set; }
        public ushort[] Capabilities { get; set; }
        public string[] CapabilityDescriptions { get; set; }
        public string Caption { get; set; }
        public string CompressionMethod { get; set; }
        public uint ConfigManagerErrorCode { get; set; }
        public bool ConfigManagerUserConfig { get; set; }
        public string CreationClassName { get; set; }
        public ulong DefaultBlockSize { get; set; }
        public string Description { get; set; }
        public string DeviceID { get; set; }
        public bool ErrorCleared { get; set; }
        public string ErrorDescription { get; set; }
        public string ErrorMethodology { get; set; }
        public string FirmwareRevision { get; set; }
        public uint Index { get; set; }
        public DateTime InstallDate { get; set; }
        public string InterfaceType { get; set; }
        public uint LastErrorCode { get; set; }
        public string Manufacturer { get; set; }
        public ulong MaxBlockSize { get; set; }
        public ulong MaxMediaSize { get; set; }
        public bool MediaLoaded { get; set; }
        public string MediaType { get; set; }
        public ulong MinBlockSize { get; set; }
        public string Model { get; set; }
        public string Name { get; set; }
        public bool NeedsCleaning { get; set; }
        public uint NumberOfMediaSupported { get; set; }
        public uint Partitions { get; set; }
        public string PNPDeviceID { get; set; }
        public ushort[] PowerManagementCapabilities { get; set; }
        public bool PowerManagementSupported { get; set; }
        public uint SCSIBus { get; set; }
        public ushort SCSILogicalUnit { get; set; }
        public ushort SCSIPort { get; set; }
        public ushort SCSITargetId { get; set; }
        public uint SectorsPerTrack { get; set; }
        public string SerialNumber { get; set; }
        public uint Signature { get; set; }
        public ulong Size { get; set; }
        public string Status { get; set; }
        public ushort StatusInfo { get; set; }
        public string SystemCreationClassName { get; set; }
        public string SystemName { get; set; }
        public ulong TotalCylinders { get; set; }
        public uint TotalHeads { get; set; }
        public ulong TotalSectors { get; set; }
        public ulong TotalTracks { get; set; }
        public uint TracksPerCylinder { get; set; }

        #endregion IDiskDrive

        #region Instance Methods

        public ICollection<IDiskPartition> GetAssociatedPartitions()
        {
            var diskPartitions = new List<IDiskPartition>();

            using (var session = CimSession.Create(null))
            {
                foreach (var cit in session.EnumerateAssociatedInstances("root\\CIMV2", this.cimInstance, "Win32_DiskDriveToDiskPartition", "Win32_DiskPartition", null, null))
                {
                    var partition = new DiskPartition(cit);
                    diskPartitions.Add(cit.LoadProperties<IDiskPartition>(partition));
                }
            }

            return diskPartitions;
        }

        public void LoadDiskPartitions() => this.AssociatedDiskPartitions = this.GetAssociatedPartitions();

        public uint Reset() => this.cimInstance.InvokeMethod("Reset");

        public uint SetPowerState(ushort powerState, DateTime time) => this.cimInstance.InvokeMethod("SetPowerState",
                CimMethodParameter.Create("PowerState", powerState, CimType.UInt16, CimFlags.In),
                CimMethodParameter.Create("Time", time, CimType.DateTime, CimFlags.In));

        #endregion Instance Methods

        #region IReportToConsole

        public string ReportToConsole() => $@"Win32_DiskDrive.DeviceID=""{this.DeviceID}""";

        #endregion IReportToConsole
    }
}
