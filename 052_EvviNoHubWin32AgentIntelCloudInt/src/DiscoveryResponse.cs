/*
 * Data shapes for a discovery reply: an Amt section with four flags for enablement, full and
 * standard manageability, and KVM support.
 */
namespace EvviNo.Hub.Win32Agent.IntelCloudIntegration
{
    public class DiscoveryResponse
    {
        public AmtResponse Amt { get; set; }
    }

    public class AmtResponse
    {
        public bool AMTEnabled { get; set; }

        public bool FullManageability { get; set; }

        public bool StdManageability { get; set; }
        
        public bool KVMSupported { get; set; }
    }
}
