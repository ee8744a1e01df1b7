/*
 * Models one mock battery. The provider fills its properties from a registry child key through
 * LoadProperties and passes that same key to the constructor. SetPowerState and Reset then record
 * their arguments as values in that key, so a test can read back what was requested. Every action
 * reports 0.
 */
using Microsoft.Win32;
using System;
using EvviNo.Hub.Device.Management.Models;
using VELVEREN.Win32.Utilities.RegistryManager;

namespace EvviNo.Hub.Device.Management.WinMock.Models
{
    public class Battery : ModelBase, IBattery, IReportToConsole
    {
        private readonly IRegistryManager registryManager;
        private readonly RegistryKey key;

        /// <summary>
        /// Keeps the manager and the open key for later writes, so the caller must not dispose
        /// volumeKey while this object is in use.
        /// </summary>
        public Battery(IRegistryManager registryManager, RegistryKey volumeKey)
        {
            this.registryManager = registryManager;
            key = volumeKey;
        }
        #region Public Methods

        public UInt16 BatteryStatus { get; set; }

        public ushort Chemistry { get; set; }

        public uint DesignCapacity { get; set; }

        public ulong DesignVoltage { get; set; }

        public ushort EstimatedChargeRemaining { get; set; }

        public uint EstimatedRunTime { get; set; }

        public uint ExpectedLife { get; set; }

        public uint FullChargeCapacity { get; set; }

        public uint MaxRechargeTime { get; set; }

        public string SmartBatteryVersion { get; set; }

        public uint TimeOnBattery { get; set; }

        public uint TimeToFullCharge { get; set; }

        public uint BatteryRechargeTime { get; set; }

        public uint ExpectedBatteryLife { get; set; }

        /// <summary>
        /// Writes both arguments as values named powerState and time. It returns 0 without checking
        /// the writes, and a second call overwrites the first pair.
        /// </summary>
        public uint SetPowerState(ushort powerState, DateTime time)
        {
            registryManager.SetValue(key, "powerState", powerState);
            registryManager.SetValue(key, "time", time);

            return 0;
        }

        /// <summary>
        /// Stores true under the Reset value. Nothing here ever clears it.
        /// </summary>
        public uint Reset()
        {
            registryManager.SetValue(key, "Reset", true);

            return 0;
        }

        /// <summary>
        /// Formats the inherited DeviceID as a WMI-style object path. For example, DeviceID 1 gives
        /// Win32_Battery.DeviceID="1".
        /// </summary>
        public string ReportToConsole() => $"Win32_Battery.DeviceID=\"{DeviceID}\"";

        #endregion Public Methods
    }
}
