/*
 * Proxy settings held in lists; AutoDetect is nullable, so null stays distinct from an explicit
 * true or false.
 */
using System.Collections.Generic;

namespace VELVEREN.Win32.Agent.Entity.BitsAdminProxy
{
    public class BitsAdminProxy
    {
        public List<string> ProxyList { get; set; }
        public List<string> ProxyBypassList { get; set; }
        public string AutoDiscoveryUrl { get; set; }
        public bool? AutoDetect { get; set; }
    }
}
