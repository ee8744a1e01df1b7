/*
 * Sets two per-user flags for the current user after an upgrade.
 */
using System.Threading.Tasks;
 

namespace VELVEREN.Win32.Utilities.SetFlagsOnTsStartup
{
    public interface ISetFlagsOnTsStartup
    {
        Task SetPeoViewedFlagForCurrentUserAfterUpgradeAsync();

        Task SetGDPRFlagForCurrentUserAfterUpgradeAsync();
    }
}
