using System;

namespace EvviNo.Hub.Device.Management.WinMock.Models
{
    /// <summary>
    /// The properties every logical device shares (CIM_LogicalDevice). The device models derive
    /// from it, so LoadProperties fills these like their own.
    /// </summary>
    public class ModelBase
    {
        /// <summary>
        /// Return code of the methods a model without a registry key of its own cannot carry out,
        /// as CIM methods report "Not Supported".
        /// </summary>
        internal const uint NotSupported = 1;

        public string Caption { get; set; }
        public string Description { get; set; }
        public DateTime InstallDate { get; set; }
        public string Name { get; set; }
        public string Status { get; set; }
        public ushort Availability { get; set; }
        public uint ConfigManagerErrorCode { get; set; }
        public bool ConfigManagerUserConfig { get; set; }
        public string CreationClassName { get; set; }
        public string DeviceID { get; set; }
        public bool ErrorCleared { get; set; }
        public string ErrorDescription { get; set; }
        public uint LastErrorCode { get; set; }
        public string PNPDeviceID { get; set; }
        public ushort[] PowerManagementCapabilities { get; set; }
        public bool PowerManagementSupported { get; set; }
        public ushort StatusInfo { get; set; }
        public string SystemCreationClassName { get; set; }
        public string SystemName { get; set; }
    }
}
