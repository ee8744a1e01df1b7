/*
 * Describes a processor as settable properties for identity, clock and cache sizes, core counts,
 * power features and error state, with two actions that each return a uint.
 * IDeviceManagementProvider hands these out singly through GetProcessor and as a collection
 * through GetProcessors. IReportToConsole lets each one render itself as text.
 */
namespace EvviNo.Hub.Device.Management.Models
{
    public interface IProcessor : IReportToConsole
    {
        ushort AddressWidth { get; set; }
        ushort Architecture { get; set; }
        string AssetTag { get; set; }
        ushort Availability { get; set; }
        string Caption { get; set; }
        uint Characteristics { get; set; }
        uint ConfigManagerErrorCode { get; set; }
        bool ConfigManagerUserConfig { get; set; }
        ushort CpuStatus { get; set; }
        string CreationClassName { get; set; }
        uint CurrentClockSpeed { get; set; }
        ushort CurrentVoltage { get; set; }
        ushort DataWidth { get; set; }
        string Description { get; set; }
        string DeviceID { get; set; }
        bool ErrorCleared { get; set; }
        string ErrorDescription { get; set; }
        uint ExtClock { get; set; }
        ushort Family { get; set; }
        /// <summary>
        /// InstallDate is a non-nullable DateTime, so an unset date still holds a value,
        /// default(DateTime) unless the implementation assigns one.
        /// </summary>
        DateTime InstallDate { get; set; }
        uint L2CacheSize { get; set; }
        uint L2CacheSpeed { get; set; }
        uint L3CacheSize { get; set; }
        uint L3CacheSpeed { get; set; }
        uint LastErrorCode { get; set; }
        ushort Level { get; set; }
        ushort LoadPercentage { get; set; }
        string Manufacturer { get; set; }
        uint MaxClockSpeed { get; set; }
        string Name { get; set; }
        /// <summary>
        /// NumberOfCores, NumberOfEnabledCore and NumberOfLogicalProcessors are separate settable
        /// counters, and nothing in the interface keeps them consistent with one another or with
        /// ThreadCount.
        /// </summary>
        uint NumberOfCores { get; set; }
        uint NumberOfEnabledCore { get; set; }
        uint NumberOfLogicalProcessors { get; set; }
        string OtherFamilyDescription { get; set; }
        string PartNumber { get; set; }
        string PNPDeviceID { get; set; }
        /// <summary>
        /// PowerManagementCapabilities is the only array property here, so unlike the value-type
        /// members it can be null or empty, and a caller should check it before indexing.
        /// </summary>
        ushort[] PowerManagementCapabilities { get; set; }
        bool PowerManagementSupported { get; set; }
        string ProcessorId { get; set; }
        ushort ProcessorType { get; set; }
        ushort Revision { get; set; }
        string Role { get; set; }
        bool SecondLevelAddressTranslationExtensions { get; set; }
        string SerialNumber { get; set; }
        string SocketDesignation { get; set; }
        string Status { get; set; }
        ushort StatusInfo { get; set; }
        string Stepping { get; set; }
        string SystemCreationClassName { get; set; }
        string SystemName { get; set; }
        uint ThreadCount { get; set; }
        string UniqueId { get; set; }
        ushort UpgradeMethod { get; set; }
        string Version { get; set; }
        bool VirtualizationFirmwareEnabled { get; set; }
        bool VMMonitorModeExtensions { get; set; }
        uint VoltageCaps { get; set; }
        uint Reset();
        /// <summary>
        /// SetPowerState pairs the requested state with a DateTime and, like Reset, reports its
        /// outcome as a uint.
        /// </summary>
        uint SetPowerState(ushort powerState, DateTime time);
    }
}
