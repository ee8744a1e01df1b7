/*
 * Describes one adapter choice as a selection method, an adapter name and a network adapter type.
 */
namespace VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions
{
    public class AdapterSelection
    {
        public AdapterSelectioMethod AdapterSelectioMethod { get; set; }

        public string AdapterName { get; set; }

        public NetWorkAdapterType NetWorkAdapterType { get; set; }
    }
}
