/*
 * Plain data shapes for AMT status with no serializer attributes, so property names stand as
 * written. AmtRpcInfo holds flat strings for version, build number, control mode, DNS suffixes, OS
 * hostname, SKU, features and UUID. It nests one Ras record and one record for each adapter. The
 * wired and wireless adapter classes declare identical members.
 */
namespace C2CClientModule.DTOs
{
    public class AmtRpcInfo
    {
        public string Amt { get; set; }

        public string BuildNumber { get; set; }

        public string ControlMode { get; set; }

        public string DnsSuffix { get; set; }

        public string DnsSuffixOs { get; set; }

        public string HostnameOs { get; set; }

        public string Sku { get; set; }

        public string Features { get; set; }

        public string Uuid { get; set; }

        public Ras Ras { get; set; }

        public WiredAdapter WiredAdapter { get; set; }

        public WirelessAdapter WirelessAdapter { get; set; }
    }

    public class Ras
    {
        public string NetworkStatus { get; set; }

        public string RemoteStatus { get; set; }

        public string RemoteTrigger { get; set; }

        public string MpsHostName { get; set; }
    }

    public class WiredAdapter
    {
        public bool IsEnabled { get; set; }

        public string LinkStatus { get; set; }

        /// <summary>
        /// DCHPEnabled is an on/off flag, while DHCPMode carries the mode as separate text.
        /// </summary>
        public bool DCHPEnabled { get; set; }

        public string DHCPMode { get; set; }

        public string IpAddress { get; set; }
    }

    public class WirelessAdapter
    {
        public bool IsEnabled { get; set; }

        public string LinkStatus { get; set; }

        public bool DCHPEnabled { get; set; }

        public string DHCPMode { get; set; }

        public string IpAddress { get; set; }
    }
}
