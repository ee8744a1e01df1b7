/*
 * Describes a logical disk, the end of the chain from IDiskDrive through IDiskPartition. It
 * carries file system, space, quota and compression flags, plus maintenance operations: checking
 * the disk, excluding it from or scheduling it for the boot-time check, resetting it, and changing
 * power state. Each operation returns a uint result code.
 */
using System;

namespace EvviNo.Hub.Device.Management.Models
{
    public interface ILogicalDisk : IReportToConsole
    {
        ushort Access { get; set; }

        ushort Availability { get; set; }

        ulong BlockSize { get; set; }

        string Caption { get; set; }

        bool Compressed { get; set; }

        uint ConfigManagerErrorCode { get; set; }

        bool ConfigManagerUserConfig { get; set; }

        string CreationClassName { get; set; }

        string Description { get; set; }

        string DeviceID { get; set; }

        uint DriveType { get; set; }

        bool ErrorCleared { get; set; }

        string ErrorDescription { get; set; }

        string ErrorMethodology { get; set; }

        string FileSystem { get; set; }

        /// <summary>
        /// FreeSpace and Size are both ulong, so percent used is (Size - FreeSpace) * 100 / Size;
        /// with Size 500 and FreeSpace 125 that gives 75. A zero Size must be guarded before
        /// dividing, and FreeSpace above Size would make the unsigned subtraction wrap.
        /// </summary>
        ulong FreeSpace { get; set; }

        DateTime InstallDate { get; set; }

        uint LastErrorCode { get; set; }

        uint MaximumComponentLength { get; set; }

        uint MediaType { get; set; }

        string Name { get; set; }

        ulong NumberOfBlocks { get; set; }

        string PNPDeviceID { get; set; }

        ushort[] PowerManagementCapabilities { get; set; }

        bool PowerManagementSupported { get; set; }

        string ProviderName { get; set; }

        string Purpose { get; set; }

        bool QuotasDisabled { get; set; }

        bool QuotasIncomplete { get; set; }

        bool QuotasRebuilding { get; set; }

        ulong Size { get; set; }

        string Status { get; set; }

        ushort StatusInfo { get; set; }

        bool SupportsDiskQuotas { get; set; }

        bool SupportsFileBasedCompression { get; set; }

        string SystemCreationClassName { get; set; }

        string SystemName { get; set; }

        bool VolumeDirty { get; set; }

        string VolumeName { get; set; }

        string VolumeSerialNumber { get; set; }

        // ----- Methods

        uint Chkdsk(bool fixErrors, bool forceDismount, bool okToRunAtBootUp, bool recoverBadSectors,
            bool skipFolderCycle, bool vigorousIndexCheck);

        /// <summary>
        /// This call and ScheduleAutoChk both take an array of disk names instead of acting only on
        /// this instance, so one call can cover several disks.
        /// </summary>
        uint ExcludeFromAutochk(string[] logicalDisk);

        uint Reset();

        uint ScheduleAutoChk(string[] logicalDisk);

        uint SetPowerState(ushort powerState, DateTime time);
    }
}
