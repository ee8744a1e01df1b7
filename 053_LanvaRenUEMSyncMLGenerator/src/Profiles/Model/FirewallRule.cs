/*
 * Internal bag of firewall rule settings, every one held as a string, including ports, address
 * ranges, direction and action. Nothing is parsed or checked here, so values reach the consumer of
 * this class in exactly the text form they were set.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.Model
{
    internal class FirewallRule
    {
        public string Name { get; set; }

        public string AppType { get; set; }

        public string App { get; set; }

        public string Protocol { get; set; }

        public string Custom { get; set; }

        public string LocalPortRanges { get; set; }

        public string RemotePortRanges { get; set; }

        public string LocalAddressRanges { get; set; }

        public string RemoteAddressRanges { get; set; }

        public string Profiles { get; set; }

        public string Direction { get; set; }

        public string InterfaceTypes { get; set; }

        public string EdgeTraversal { get; set; }

        public string DefaultAction { get; set; }

        public string AuthorizedLocalUsers { get; set; }
    }
}
