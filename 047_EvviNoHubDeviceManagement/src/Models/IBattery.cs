/*
 * Describes a battery as a contract of settable properties: identity strings, status and error
 * codes, capacity, voltage and timing counters, and an install date. It extends IReportToConsole,
 * so lists of batteries can be joined by Stringify. Its two operations return only a uint result
 * code, which callers have to inspect themselves.
 */
using System;

namespace EvviNo.Hub.Device.Management.Models
{
    public interface IBattery : IReportToConsole
    {
        string Caption { get; set; }

        string Description { get; set; }

        DateTime InstallDate { get; set; }

        string Name { get; set; }

        string Status { get; set; }

        ushort Availability { get; set; }

        uint ConfigManagerErrorCode { get; set; }

        bool ConfigManagerUserConfig { get; set; }

        string CreationClassName { get; set; }

        string DeviceID { get; set; }

        bool ErrorCleared { get; set; }

        string ErrorDescription { get; set; }

        uint LastErrorCode { get; set; }

        string PNPDeviceID { get; set; }

        /// <summary>
        /// An array rather than a single value, so it can hold several capability codes at once,
        /// and like any C# array it can also be null.
        /// </summary>
        ushort[] PowerManagementCapabilities { get; set; }

        bool PowerManagementSupported { get; set; }

        ushort StatusInfo { get; set; }

        string SystemCreationClassName { get; set; }

        string SystemName { get; set; }

        ushort BatteryStatus { get; set; }

        ushort Chemistry { get; set; }

        uint DesignCapacity { get; set; }

        ulong DesignVoltage { get; set; }

        ushort EstimatedChargeRemaining { get; set; }

        uint EstimatedRunTime { get; set; }

        uint ExpectedLife { get; set; }

        uint FullChargeCapacity { get; set; }

        uint MaxRechargeTime { get; set; }

        string SmartBatteryVersion { get; set; }

        uint TimeOnBattery { get; set; }

        uint TimeToFullCharge { get; set; }

        uint BatteryRechargeTime { get; set; }

        uint ExpectedBatteryLife { get; set; }

        // ----- Methods

        uint SetPowerState(ushort powerState, DateTime time);

        /// <summary>
        /// Takes no arguments and returns a bare uint code, the same shape as SetPowerState, so
        /// success is read from the number alone.
        /// </summary>
        uint Reset();
    }
}
