using System;
using EvviNo.Hub.Device.Management.Models;

namespace EvviNo.Hub.Device.Management.WinMock.Models
{
    public class NetworkAdapter : ModelBase, INetworkAdapter, IReportToConsole
    {
        public string AdapterType { get; set; }
        public ushort AdapterTypeId { get; set; }
        public bool AutoSense { get; set; }
        public string GUID { get; set; }
        public uint Index { get; set; }
        public bool Installed { get; set; }
        public uint InterfaceIndex { get; set; }
        public string MACAddress { get; set; }
        public string Manufacturer { get; set; }
        public uint MaxNumberControlled { get; set; }
        public ulong MaxSpeed { get; set; }
        public string NetConnectionID { get; set; }
        public ushort NetConnectionStatus { get; set; }
        public bool NetEnabled { get; set; }
        public string[] NetworkAddresses { get; set; }
        public string PermanentAddress { get; set; }
        public bool PhysicalAdapter { get; set; }
        public string ProductName { get; set; }
        public string ServiceName { get; set; }
        public ulong Speed { get; set; }
        public DateTime TimeOfLastReset { get; set; }

        // The mock builds this model without a key, so these actions have nowhere to be recorded.
        public uint Disable() => NotSupported;

        public uint Enable() => NotSupported;

        public uint Reset() => NotSupported;

        public uint SetPowerState(ushort powerState, DateTime time) => NotSupported;

        public string ReportToConsole() => $"Win32_NetworkAdapter.DeviceID=\"{DeviceID}\"";
    }
}
