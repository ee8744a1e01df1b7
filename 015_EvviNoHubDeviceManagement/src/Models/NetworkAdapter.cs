using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Management.Infrastructure;

namespace EvviNo.Hub.Device.Management.Models
{
    [ExcludeFromCodeCoverage]
    public class NetworkAdapter : INetworkAdapter, IReportToConsole
    {
        private readonly CimInstance cimInstance;

        internal NetworkAdapter(CimInstance cimInstance) => this.cimInstance = cimInstance;

        #region INetworkAdapter

        public string AdapterType { get; set; }
        public ushort AdapterTypeId { get; set; }
        public bool AutoSense { get; set; }
        public ushort Availability { get; set; }
        public string Caption { get; set; }
        public uint ConfigManagerErrorCode { get; set; }
        public bool ConfigManagerUserConfig { get; set; }
        public string CreationClassName { get; set; }
        public string Description { get; set; }
        public string DeviceID { get; set; }
        public bool ErrorCleared { get; set; }
        public string ErrorDescription { get; set; }
        public string GUID { get; set; }
        public uint Index { get; set; }
        public DateTime InstallDate { get; set; }
        public bool Installed { get; set; }
        public uint InterfaceIndex { get; set; }
        public uint LastErrorCode { get; set; }
        public string MACAddress { get; set; }
        public string Manufacturer { get; set; }
        public uint MaxNumberControlled { get; set; }
        public ulong MaxSpeed { get; set; }
        public string Name { get; set; }
        public string NetConnectionID { get; set; }
        public ushort NetConnectionStatus { get; set; }
        public bool NetEnabled { get; set; }
        public string[] NetworkAddresses { get; set; }
        public string PermanentAddress { get; set; }
        public bool PhysicalAdapter { get; set; }
        public string PNPDeviceID { get; set; }
        public ushort[] PowerManagementCapabilities { get; set; }
        public bool PowerManagementSupported { get; set; }
        public string ProductName { get; set; }
        public string ServiceName { get; set; }
        public ulong Speed { get; set; }
        public string Status { get; set; }
        public ushort StatusInfo { get; set; }
        public string SystemCreationClassName { get; set; }
        public string SystemName { get; set; }
        public DateTime TimeOfLastReset { get; set; }

        #endregion INetworkAdapter

        #region Instance Methods

        public uint Disable() => this.cimInstance.InvokeMethod("Disable");

        public uint Enable() => this.cimInstance.InvokeMethod("Enable");

        public uint Reset() => this.cimInstance.InvokeMethod("Reset");

        public uint SetPowerState(ushort powerState, DateTime time) => this.cimInstance.InvokeMethod("SetPowerState",
                CimMethodParameter.Create("PowerState", powerState, CimType.UInt16, CimFlags.In),
                CimMethodParameter.Create("Time", time, CimType.DateTime, CimFlags.In));

        #endregion Instance Methods

        #region IReportToConsole

        public string ReportToConsole() => $@"Win32_NetworkAdapter.DeviceID=""{this.DeviceID}""";

        #endregion IReportToConsole
    }
}
