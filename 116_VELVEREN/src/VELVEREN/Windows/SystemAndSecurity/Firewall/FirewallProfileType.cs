/*
 * Values run from 1 to 3 and do not match the bit values of NET_FW_PROFILE_TYPE2_.
 */
namespace VELVEREN.Windows.SystemAndSecurity.Firewall
{
    public enum FirewallProfileType
    {
        Private = 1,
        Public,
        Domain,
    }
}
