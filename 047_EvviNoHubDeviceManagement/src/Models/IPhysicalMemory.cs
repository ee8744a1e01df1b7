/*
 * Describes one memory module (capacity, speed, voltage, form factor, location and identity) as
 * settable properties with no operations, reportable through IReportToConsole.
 */
using System;

namespace EvviNo.Hub.Device.Management.Models
{
    public interface IPhysicalMemory : IReportToConsole
    {
        uint Attributes { get; set; }

        string BankLabel { get; set; }

        /// <summary>
        /// A ulong so one module's capacity fits past uint range. Summing across modules also needs
        /// ulong: two of 8,589,934,592 give 17,179,869,184.
        /// </summary>
        ulong Capacity { get; set; }

        string Caption { get; set; }

        uint ConfiguredClockSpeed { get; set; }

        uint ConfiguredVoltage { get; set; }

        string CreationClassName { get; set; }

        ushort DataWidth { get; set; }

        string Description { get; set; }

        string DeviceLocator { get; set; }

        ushort FormFactor { get; set; }

        bool HotSwappable { get; set; }

        DateTime InstallDate { get; set; }

        ushort InterleaveDataDepth { get; set; }

        uint InterleavePosition { get; set; }

        string Manufacturer { get; set; }

        uint MaxVoltage { get; set; }

        ushort MemoryType { get; set; }

        uint MinVoltage { get; set; }

        string Model { get; set; }

        string Name { get; set; }

        string OtherIdentifyingInfo { get; set; }

        string PartNumber { get; set; }

        uint PositionInRow { get; set; }

        bool PoweredOn { get; set; }

        bool Removable { get; set; }

        bool Replaceable { get; set; }

        string SerialNumber { get; set; }

        string SKU { get; set; }

        uint SMBIOSMemoryType { get; set; }

        /// <summary>
        /// Speed and ConfiguredClockSpeed are separate uints and can hold different values for the
        /// same module.
        /// </summary>
        uint Speed { get; set; }

        string Status { get; set; }

        string Tag { get; set; }

        ushort TotalWidth { get; set; }

        ushort TypeDetail { get; set; }

        string Version { get; set; }
    }
}
