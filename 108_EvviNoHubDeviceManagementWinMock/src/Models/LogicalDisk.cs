using System;
using Microsoft.Win32;
using EvviNo.Hub.Device.Management.Models;
using VELVEREN.Win32.Utilities.RegistryManager;

namespace EvviNo.Hub.Device.Management.WinMock.Models
{
    public class LogicalDisk : ModelBase, ILogicalDisk, IReportToConsole
    {
        private readonly IRegistryManager registryManager;
        private readonly RegistryKey key;

        public LogicalDisk(IRegistryManager registryManager, RegistryKey key)
        {
            this.registryManager = registryManager;
            this.key = key;
        }

        public ushort Access { get; set; }
        public ulong BlockSize { get; set; }
        public bool Compressed { get; set; }
        public uint DriveType { get; set; }
        public string ErrorMethodology { get; set; }
        public string FileSystem { get; set; }
        public ulong FreeSpace { get; set; }
        public uint MaximumComponentLength { get; set; }
        public uint MediaType { get; set; }
        public ulong NumberOfBlocks { get; set; }
        public string ProviderName { get; set; }
        public string Purpose { get; set; }
        public bool QuotasDisabled { get; set; }
        public bool QuotasIncomplete { get; set; }
        public bool QuotasRebuilding { get; set; }
        public ulong Size { get; set; }
        public bool SupportsDiskQuotas { get; set; }
        public bool SupportsFileBasedCompression { get; set; }
        public bool VolumeDirty { get; set; }
        public string VolumeName { get; set; }
        public string VolumeSerialNumber { get; set; }

        public uint Chkdsk(bool fixErrors, bool forceDismount, bool okToRunAtBootUp, bool recoverBadSectors, bool skipFolderCycle, bool vigorousIndexCheck)
        {
            registryManager.SetValue(key, "fixErrors", fixErrors);
            registryManager.SetValue(key, "forceDismount", forceDismount);
            registryManager.SetValue(key, "okToRunAtBootUp", okToRunAtBootUp);
            registryManager.SetValue(key, "recoverBadSectors", recoverBadSectors);
            registryManager.SetValue(key, "skipFolderCycle", skipFolderCycle);
            registryManager.SetValue(key, "vigorousIndexCheck", vigorousIndexCheck);

            return 0;
        }

        public uint ExcludeFromAutochk(string[] logicalDisk)
        {
            registryManager.SetValue(key, "ExcludeFromAutochk", logicalDisk);

            return 0;
        }

        public uint ScheduleAutoChk(string[] logicalDisk)
        {
            registryManager.SetValue(key, "ScheduleAutoChk", logicalDisk);

            return 0;
        }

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

        public string ReportToConsole() => $"Win32_LogicalDisk.DeviceID=\"{DeviceID}\"";
    }
}
