using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Management.Infrastructure;

namespace EvviNo.Hub.Device.Management.Models
{
    [ExcludeFromCodeCoverage]
    public class Processor : IProcessor, IReportToConsole
    {
        private readonly CimInstance cimInstance;

        internal Processor(CimInstance cimInstance) => this.cimInstance = cimInstance;

        #region IProcessor

        public ushort AddressWidth { get; set; }
        public ushort Architecture { get; set; }
        public string AssetTag { get; set; }
        public ushort Availability { get; set; }
        public string Caption { get; set; }
        public uint Characteristics { get; set; }
        public uint ConfigManagerErrorCode { get; set; }
        public bool ConfigManagerUserConfig { get; set; }
        public ushort CpuStatus { get; set; }
        public string CreationClassName { get; set; }
        public uint CurrentClockSpeed { get; set; }
        public ushort CurrentVoltage { get; set; }
        public ushort DataWidth { get; set; }
        public string Description { get; set; }
        public string DeviceID { get; set; }
        public bool ErrorCleared { get; set; }
        public string ErrorDescription { get; set; }
        public uint ExtClock { get; set; }
        public ushort Family { get; set; }
        public DateTime InstallDate { get; set; }
        public uint L2CacheSize { get; set; }
        public uint L2CacheSpeed { get; set; }
        public uint L3CacheSize { get; set; }
        public uint L3CacheSpeed { get; set; }
        public uint LastErrorCode { get; set; }
        public ushort Level { get; set; }
        public ushort LoadPercentage { get; set; }
        public string Manufacturer { get; set; }
        public uint MaxClockSpeed { get; set; }
        public string Name { get; set; }
        public uint NumberOfCores { get; set; }
        public uint NumberOfEnabledCore { get; set; }
        public uint NumberOfLogicalProcessors { get; set; }
        public string OtherFamilyDescription { get; set; }
        public string PartNumber { get; set; }
        public string PNPDeviceID { get; set; }
        public ushort[] PowerManagementCapabilities { get; set; }
        public bool PowerManagementSupported { get; set; }
        public string ProcessorId { get; set; }
        public ushort ProcessorType { get; set; }
        public ushort Revision { get; set; }
        public string Role { get; set; }
        public bool SecondLevelAddressTranslationExtensions { get; set; }
        public string SerialNumber { get; set; }
        public string SocketDesignation { get; set; }
        public string Status { get; set; }
        public ushort StatusInfo { get; set; }
        public string Stepping { get; set; }
        public string SystemCreationClassName { get; set; }
        public string SystemName { get; set; }
        public uint ThreadCount { get; set; }
        public string UniqueId { get; set; }
        public ushort UpgradeMethod { get; set; }
        public string Version { get; set; }
        public bool VirtualizationFirmwareEnabled { get; set; }
        public bool VMMonitorModeExtensions { get; set; }
        public uint VoltageCaps { get; set; }

        #endregion IProcessor

        #region Instance Methods

        public uint Reset() => this.cimInstance.InvokeMethod("Reset");

        public uint SetPowerState(ushort powerState, DateTime time) => this.cimInstance.InvokeMethod("SetPowerState",
                CimMethodParameter.Create("PowerState", powerState, CimType.UInt16, CimFlags.In),
                CimMethodParameter.Create("Time", time, CimType.DateTime, CimFlags.In));

        #endregion Instance Methods

        #region IReportToConsole

        public string ReportToConsole() => $@"Win32_Processor.DeviceID=""{this.DeviceID}""";

        #endregion IReportToConsole
    }
}
