/*
 * Describes a network adapter: identity, addresses, link state, speed and error fields. Its
 * operations enable, disable, reset the adapter and set its power state, and each returns a uint
 * result code. It extends IReportToConsole like the other models.
 */
using System;

namespace EvviNo.Hub.Device.Management.Models
{
    public interface INetworkAdapter : IReportToConsole
    {
        string AdapterType { get; set; }

        ushort AdapterTypeId { get; set; }

        bool AutoSense { get; set; }

        ushort Availability { get; set; }

        string Caption { get; set; }

        uint ConfigManagerErrorCode { get; set; }

        bool ConfigManagerUserConfig { get; set; }

        string CreationClassName { get; set; }

        string Description { get; set; }

        string DeviceID { get; set; }

        bool ErrorCleared { get; set; }

        string ErrorDescription { get; set; }

        string GUID { get; set; }

        uint Index { get; set; }

        DateTime InstallDate { get; set; }

        bool Installed { get; set; }

        uint InterfaceIndex { get; set; }

        uint LastErrorCode { get; set; }

        string MACAddress { get; set; }

        string Manufacturer { get; set; }

        uint MaxNumberControlled { get; set; }

        ulong MaxSpeed { get; set; }

        string Name { get; set; }

        string NetConnectionID { get; set; }

        ushort NetConnectionStatus { get; set; }

        bool NetEnabled { get; set; }

        /// <summary>
        /// An array, so one adapter can carry several addresses beside the single MACAddress and
        /// PermanentAddress strings.
        /// </summary>
        string[] NetworkAddresses { get; set; }

        string PermanentAddress { get; set; }

        bool PhysicalAdapter { get; set; }

        string PNPDeviceID { get; set; }

        ushort[] PowerManagementCapabilities { get; set; }

        bool PowerManagementSupported { get; set; }

        string ProductName { get; set; }

        string ServiceName { get; set; }

        /// <summary>
        /// Speed and MaxSpeed are ulong so high rates fit; 10,000,000,000 already exceeds a uint's
        /// 4,294,967,295.
        /// </summary>
        ulong Speed { get; set; }

        string Status { get; set; }

        ushort StatusInfo { get; set; }

        string SystemCreationClassName { get; set; }

        string SystemName { get; set; }

        DateTime TimeOfLastReset { get; set; }

        // ----- Methods

        uint Disable();

        /// <summary>
        /// Enable and Disable take no arguments; NetEnabled is the property that holds the enabled
        /// flag.
        /// </summary>
        uint Enable();

        uint Reset();

        uint SetPowerState(ushort powerState, DateTime time);
    }
}
