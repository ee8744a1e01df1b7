using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.TSU
{
    public interface ITargetedSystemUpdateUtility
    {
        /// <summary>
        /// Get Targeted System Update Enabled Status
        /// </summary>
        Task<bool> IsTargetedSystemUpdateEnabledAsync();
    }
}
