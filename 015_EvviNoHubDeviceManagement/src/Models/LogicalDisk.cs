using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Management.Infrastructure;

namespace EvviNo.Hub.Device.Management.Models
{
    [ExcludeFromCodeCoverage]
    public class LogicalDisk : ILogicalDisk, IReportToConsole
    {
        private readonly CimInstance cimInstance;

        internal LogicalDisk(CimInstance cimInstance) => this.cimInstance = cimInstance;

        #region ILogicalDisk

        public ushort Access { get; set; }
        public ushort Availability { get; set; }
        public ulong BlockSize { get; set; }
        public string Caption { get; set; }
        public bool Compressed { get; set; }
        public uint ConfigManagerErrorCode { get; set; }
        public bool ConfigManagerUserConfig { get; set; }
        public string CreationClassName { get; set; }
        public string Description { get; set; }
        public string DeviceID { get; set; }
        public uint DriveType { get; set; }
        public bool ErrorCleared { get; set; }
        public string ErrorDescription { get; set; }
        public string ErrorMethodology { get; set; }
        public string FileSystem { get; set; }
        public ulong FreeSpace { get; set; }
        public DateTime InstallDate { get; set; }
        public uint LastErrorCode { get; set; }
        public uint MaximumComponentLength { get; set; }
        public uint MediaType { get; set; }
        public string Name { get; set; }
        public ulong NumberOfBlocks { get; set; }
        public string PNPDeviceID { get; set; }
        public ushort[] PowerManagementCapabilities { get; set; }
        public bool PowerManagementSupported { get; set; }
        public string ProviderName { get; set; }
        public string Purpose { get; set; }
        public bool QuotasDisabled { get; set; }
        public bool QuotasIncomplete { get; set; }
        public bool QuotasRebuilding { get; set; }
        public ulong Size { get; set; }
        public string Status { get; set; }
        public ushort StatusInfo { get; set; }
        public bool SupportsDiskQuotas { get; set; }
        public bool SupportsFileBasedCompression { get; set; }
        public string SystemCreationClassName { get; set; }
        public string SystemName { get; set; }
        public bool VolumeDirty { get; set; }
        public string VolumeName { get; set; }
        public string VolumeSerialNumber { get; set; }

        #endregion ILogicalDisk

        #region Instance Methods

        public uint Chkdsk(bool fixErrors, bool forceDismount, bool okToRunAtBootUp, bool recoverBadSectors, bool skipFolderCycle, bool vigorousIndexCheck) => this.cimInstance.InvokeMethod("Chkdsk",
                CimMethodParameter.Create("FixErrors", fixErrors, CimType.Boolean, CimFlags.In),
                CimMethodParameter.Create("ForceDismount", forceDismount, CimType.Boolean, CimFlags.In),
                CimMethodParameter.Create("OKToRunAtBootUp", okToRunAtBootUp, CimType.Boolean, CimFlags.In),
                CimMethodParameter.Create("RecoverBadSectors", recoverBadSectors, CimType.Boolean, CimFlags.In),
                CimMethodParameter.Create("SkipFolderCycle", skipFolderCycle, CimType.Boolean, CimFlags.In),
                CimMethodParameter.Create("VigorousIndexCheck", vigorousIndexCheck, CimType.Boolean, CimFlags.In));

        public uint ExcludeFromAutochk(string[] logicalDisk) => InvokeStatic("ExcludeFromAutochk", logicalDisk);

        public uint ScheduleAutoChk(string[] logicalDisk) => InvokeStatic("ScheduleAutoChk", logicalDisk);

        public uint Reset() => this.cimInstance.InvokeMethod("Reset");

        public uint SetPowerState(ushort powerState, DateTime time) => this.cimInstance.InvokeMethod("SetPowerState",
                CimMethodParameter.Create("PowerState", powerState, CimType.UInt16, CimFlags.In),
                CimMethodParameter.Create("Time", time, CimType.DateTime, CimFlags.In));

        // ExcludeFromAutochk and ScheduleAutoChk are static methods of the class, not of this instance.
        private static uint InvokeStatic(string methodName, string[] logicalDisk)
        {
            using (var session = CimSession.Create(null))
            {
                var methodParameters = new CimMethodParametersCollection();
                methodParameters.Add(CimMethodParameter.Create("LogicalDisk", logicalDisk, CimType.StringArray, CimFlags.In));
                return (uint)session.InvokeMethod("root\\CIMV2", "Win32_LogicalDisk", methodName, methodParameters).ReturnValue.Value;
            }
        }

        #endregion Instance Methods

        #region IReportToConsole

        public string ReportToConsole() => $@"Win32_LogicalDisk.DeviceID=""{this.DeviceID}""";

        #endregion IReportToConsole
    }
}
