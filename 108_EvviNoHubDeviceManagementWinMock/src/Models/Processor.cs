using System;
using EvviNo.Hub.Device.Management.Models;

namespace EvviNo.Hub.Device.Management.WinMock.Models
{
    public class Processor : ModelBase, IProcessor, IReportToConsole
    {
        public ushort AddressWidth { get; set; }
        public ushort Architecture { get; set; }
        public string AssetTag { get; set; }
        public uint Characteristics { get; set; }
        public ushort CpuStatus { get; set; }
        public uint CurrentClockSpeed { get; set; }
        public ushort CurrentVoltage { get; set; }
        public ushort DataWidth { get; set; }
        public uint ExtClock { get; set; }
        public ushort Family { get; set; }
        public uint L2CacheSize { get; set; }
        public uint L2CacheSpeed { get; set; }
        public uint L3CacheSize { get; set; }
        public uint L3CacheSpeed { get; set; }
        public ushort Level { get; set; }
        public ushort LoadPercentage { get; set; }
        public string Manufacturer { get; set; }
        public uint MaxClockSpeed { get; set; }
        public uint NumberOfCores { get; set; }
        public uint NumberOfEnabledCore { get; set; }
        public uint NumberOfLogicalProcessors { get; set; }
        public string OtherFamilyDescription { get; set; }
        public string PartNumber { get; set; }
        public string ProcessorId { get; set; }
        public ushort ProcessorType { get; set; }
        public ushort Revision { get; set; }
        public string Role { get; set; }
        public bool SecondLevelAddressTranslationExtensions { get; set; }
        public string SerialNumber { get; set; }
        public string SocketDesignation { get; set; }
        public string Stepping { get; set; }
        public uint ThreadCount { get; set; }
        public string UniqueId { get; set; }
        public ushort UpgradeMethod { get; set; }
        public string Version { get; set; }
        public bool VirtualizationFirmwareEnabled { get; set; }
        public bool VMMonitorModeExtensions { get; set; }
        public uint VoltageCaps { get; set; }

        // The mock builds this model without a key, so these actions have nowhere to be recorded.
        public uint Reset() => NotSupported;

        public uint SetPowerState(ushort powerState, DateTime time) => NotSupported;

        public string ReportToConsole() => $"Win32_Processor.DeviceID=\"{DeviceID}\"";
    }
}
