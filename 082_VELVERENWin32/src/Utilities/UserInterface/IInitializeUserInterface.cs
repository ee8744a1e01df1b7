using System;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.UserInterface
{
    // ReSharper disable once InconsistentNaming
    public interface IInitializeUserInterface : IUiContext
    {
        /// <summary>
        /// Launches the agent ui process for current user
        /// </summary>
        /// <param name="parameters">Launch parameters</param>
        Task LaunchHubUiAsync(LaunchParameters parameters);

        /// <summary>
        /// Installs the agent ui
        /// </summary>
        /// <returns>bool</returns>
        Task<bool> InstallHubUiAsync();

        /// <summary>
        /// Installs the agent ui with admin privileges
        /// </summary>
        /// <param name="numberOfRetries">Number of retires to punch</param>
        Task<bool> InstallHubUiWithAdminPrivilegesAsync(int numberOfRetries = 3);

        /// <summary>
        /// Gets whether the hub UI is ready
        /// </summary>
        /// <param name="forceCheck">Force check whether the hub UI process is ready regardless of pipe connections</param>
        Task<bool> IsHubAppReadyAsync(bool forceCheck = false);

        /// <summary>
        /// Rejoins when the hub UI is ready
        /// </summary>
        /// <param name="timeout">Timeout</param>
        /// <param name="forceCheck">Force check whether the hub UI process is ready regardless of pipe connections</param>
        /// <returns>Whether the hub UI process is ready</returns>
        Task<bool> WaitHubAppReadyAsync(TimeSpan timeout, bool forceCheck = false);
    }
}
