/*
 * Switches individual Windows Firewall profiles on or off through an INetFwPolicy2 held in a
 * field. The policy is injected through the constructor, or left null by the parameterless one,
 * and RefreshCurrentFirewallPolicy can replace it with a fresh instance. UpdateStatus maps the
 * caller's profile type to the matching NET_FW_PROFILE_TYPE2_ value and hands it to
 * SetFirewallStatus.
 */
using NetFwTypeLib;

using Microsoft.Extensions.Logging;

using EvviNo.Hub.Logging;

namespace VELVEREN.Windows.SystemAndSecurity.Firewall
{
    public partial class FirewallUtil
    {
        private readonly ILogger<FirewallUtil> logger;
        NetFwTypeLib.INetFwPolicy2 firewallPolicy;
        public FirewallUtil(INetFwPolicy2 firewallPolicy = null) : this(Log.CreateLogger<FirewallUtil>(), firewallPolicy) { }
        public FirewallUtil(ILogger<FirewallUtil> logger, INetFwPolicy2 firewallPolicy)
        {
            this.logger = logger;
            this.firewallPolicy = firewallPolicy;
        }
        /// <summary>
        /// Only Private, Public and Domain lead to a call; any other value does nothing. Exceptions
        /// are logged and swallowed, so the caller gets no sign of failure. needToRefresh is
        /// forwarded unchanged.
        /// </summary>
        public void UpdateStatus(FirewallProfileType profileType, bool status, bool needToRefresh = true)
        {
            try
            {
                switch (profileType)
                {
                    case FirewallProfileType.Private:
                        SetFirewallStatus(NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE, status, needToRefresh);
                        break;
                    case FirewallProfileType.Public:
                        SetFirewallStatus(NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC, status, needToRefresh);
                        break;
                    case FirewallProfileType.Domain:
                        SetFirewallStatus(NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_DOMAIN, status, needToRefresh);
                        break;
                }
            }
            catch (System.Exception ex)
            {
                logger.LogError(ex, "Failed to Update Status for {profileType}", profileType);
            }
        }
        /// <summary>
        /// Replaces the held policy with a new object created from the HNetCfg.FwPolicy2 ProgID. If
        /// that ProgID is not registered, the field is set to null, so later users of
        /// firewallPolicy must handle null.
        /// </summary>
        void RefreshCurrentFirewallPolicy()
        {
            System.Type t = System.Type.GetTypeFromProgID("HNetCfg.FwPolicy2");
            if (t != null)
            {
                firewallPolicy = (NetFwTypeLib.INetFwPolicy2)System.Activator.CreateInstance(t);
            }
            else
            {
                logger.LogError("Failed to get net firewall policy!");
                firewallPolicy = null;
            }
        }
    }
}
