/*
 * Describes a physical disk: its geometry, capacity, bus position, media and error state, plus
 * links to the partitions on it. Partitions are exposed two ways, a get-only collection property
 * and a method returning a collection. A separate load method with no arguments and no return
 * value fills them, so loading is a step the caller triggers. The chain continues through
 * IDiskPartition to ILogicalDisk.
 */
using System;
using System.Collections.Generic;

namespace EvviNo.Hub.Device.Management.Models
{
    public interface IDiskDrive : IReportToConsole
    {
        /// <summary>
        /// Get-only, so callers cannot replace the collection. ICollection still permits Add and
        /// Remove on it unless the implementation hands back a read-only one.
        /// </summary>
        ICollection<IDiskPartition> AssociatedDiskPartitions { get; }

        ushort Availability { get; set; }

        uint BytesPerSector { get; set; }

        ushort[] Capabilities { get; set; }

        string[] CapabilityDescriptions { get; set; }

        string Caption { get; set; }

        string CompressionMethod { get; set; }

        uint ConfigManagerErrorCode { get; set; }

        bool ConfigManagerUserConfig { get; set; }

        string CreationClassName { get; set; }

        ulong DefaultBlockSize { get; set; }

        string Description { get; set; }

        string DeviceID { get; set; }

        bool ErrorCleared { get; set; }

        string ErrorDescription { get; set; }

        string ErrorMethodology { get; set; }

        string FirmwareRevision { get; set; }

        uint Index { get; set; }

        DateTime InstallDate { get; set; }

        string InterfaceType { get; set; }

        uint LastErrorCode { get; set; }

        string Manufacturer { get; set; }

        ulong MaxBlockSize { get; set; }

        ulong MaxMediaSize { get; set; }

        bool MediaLoaded { get; set; }

        string MediaType { get; set; }

        ulong MinBlockSize { get; set; }

        string Model { get; set; }

        string Name { get; set; }

        bool NeedsCleaning { get; set; }

        uint NumberOfMediaSupported { get; set; }

        uint Partitions { get; set; }

        string PNPDeviceID { get; set; }

        ushort[] PowerManagementCapabilities { get; set; }

        bool PowerManagementSupported { get; set; }

        uint SCSIBus { get; set; }

        ushort SCSILogicalUnit { get; set; }

        ushort SCSIPort { get; set; }

        ushort SCSITargetId { get; set; }

        uint SectorsPerTrack { get; set; }

        string SerialNumber { get; set; }

        uint Signature { get; set; }

        /// <summary>
        /// Size and the Total* counts are ulong so values beyond a uint's 4,294,967,295 fit without
        /// overflow.
        /// </summary>
        ulong Size { get; set; }

        string Status { get; set; }

        ushort StatusInfo { get; set; }

        string SystemCreationClassName { get; set; }

        string SystemName { get; set; }

        ulong TotalCylinders { get; set; }

        uint TotalHeads { get; set; }

        ulong TotalSectors { get; set; }

        ulong TotalTracks { get; set; }

        uint TracksPerCylinder { get; set; }

        /// <summary>
        /// Returns the same element type as AssociatedDiskPartitions. Because IDiskPartition
        /// extends IReportToConsole, the result can be passed straight to Stringify.
        /// </summary>
        ICollection<IDiskPartition> GetAssociatedPartitions();

        // ----- Methods

        void LoadDiskPartitions();

        uint Reset();

        uint SetPowerState(ushort powerState, DateTime time);
    }
}
