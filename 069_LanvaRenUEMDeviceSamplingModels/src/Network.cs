/*
 * Plain holder for a device's public, WAN, Ethernet and wireless addresses, stored as given
 * without any format conversion.
 */
using System;
using LanvaRen.UEM.DeviceSampling.Models.V2;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    [Serializable]
    public class Network : DeviceAttribute
    {
        public string PublicIpAddress { get; set; }
        public string WanIpAddress { get; set; }
        public string EthernetMacAddress { get; set; }
        public string WirelessMacAddress { get; set; }
    }
}
