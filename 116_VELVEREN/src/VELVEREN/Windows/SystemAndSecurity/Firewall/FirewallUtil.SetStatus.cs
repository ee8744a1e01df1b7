using NetFwTypeLib;

using Microsoft.Extensions.Logging;

namespace VELVEREN.Windows.SystemAndSecurity.Firewall
{
    public partial class FirewallUtil
    {
        /// <summary>
        /// Switches the firewall of one profile on or off, on the current firewall policy when <paramref name="needToRefresh"/> is set.
        /// </summary>
        void SetFirewallStatus(NET_FW_PROFILE_TYPE2_ profileType, bool status, bool needToRefresh)
        {
            if (needToRefresh)
            {
                RefreshCurrentFirewallPolicy();
            }

            if (firewallPolicy == null)
            {
                return;
            }

            firewallPolicy[profileType] = status;
            logger.LogDebug("Firewall of {profileType} set to {status}", profileType, status);
        }
    }
}
