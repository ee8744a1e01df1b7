/*
 * Describes one partition: its place on a disk, size, boot flags and type. It continues the chain
 * from IDiskDrive down to the logical disks it holds. Like the drive, it pairs a get-only
 * collection property with a getter method and a load method, so the caller decides when logical
 * disks get loaded.
 */
using System;
using System.Collections.Generic;

namespace EvviNo.Hub.Device.Management.Models
{
    public interface IDiskPartition : IReportToConsole
    {
        ushort Access { get; set; }

        ICollection<ILogicalDisk> AssociatedLogicalDisks { get; }

        ushort Availability { get; set; }

        ulong BlockSize { get; set; }

        bool Bootable { get; set; }

        bool BootPartition { get; set; }

        string Caption { get; set; }

        uint ConfigManagerErrorCode { get; set; }

        bool ConfigManagerUserConfig { get; set; }

        string CreationClassName { get; set; }

        string Description { get; set; }

        string DeviceID { get; set; }

        /// <summary>
        /// DiskIndex is a uint separate from Index. Matching it against IDiskDrive.Index links a
        /// partition to its drive by number.
        /// </summary>
        uint DiskIndex { get; set; }

        bool ErrorCleared { get; set; }

        string ErrorDescription { get; set; }

        string ErrorMethodology { get; set; }

        uint HiddenSectors { get; set; }

        uint Index { get; set; }

        DateTime InstallDate { get; set; }

        uint LastErrorCode { get; set; }

        string Name { get; set; }

        ulong NumberOfBlocks { get; set; }

        string PNPDeviceID { get; set; }

        ushort[] PowerManagementCapabilities { get; set; }

        bool PowerManagementSupported { get; set; }

        bool PrimaryPartition { get; set; }

        string Purpose { get; set; }

        bool RewritePartition { get; set; }

        ulong Size { get; set; }

        ulong StartingOffset { get; set; }

        string Status { get; set; }

        ushort StatusInfo { get; set; }

        string SystemCreationClassName { get; set; }

        string SystemName { get; set; }

        string Type { get; set; }

        ICollection<ILogicalDisk> GetLogicalDisks();

        /// <summary>
        /// Returns nothing, so the outcome is seen only by reading AssociatedLogicalDisks or
        /// GetLogicalDisks afterwards.
        /// </summary>
        void LoadAssociatedLogicalDisks();

        uint Reset();

        uint SetPowerState(ushort powerState, DateTime time);
    }
}
