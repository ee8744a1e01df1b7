using EvviNo.Hub.Logging;

namespace VELVEREN.Windows.SystemAndSecurity.Firewall
{
    public partial class FirewallUtil
    {
        /// <summary>
        /// Works on the current firewall policy. Other assemblies create it here: its constructors name the
        /// embedded interop policy type, which they can't resolve.
        /// </summary>
        public static FirewallUtil Create() => new FirewallUtil(Log.CreateLogger<FirewallUtil>(), null);
    }
}
