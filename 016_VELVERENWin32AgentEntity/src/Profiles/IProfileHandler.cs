using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;

namespace VELVEREN.Win32.Agent.Entity.Profiles
{
    /// <summary>
    /// Represents all the profile related handler methods.
    /// </summary>
    public interface IProfileHandler
    {
        /// <summary>
        /// Install Profiles.
        /// </summary>
        /// <param name="characteristic"> Characteristic Entity.</param>
        /// <param name="isLocalEnforcement"> Flag representing Local Profile.</param>
        /// <returns>execution result.</returns>
        Task<ExecutionResult> InstallProfileAsync(Characteristic characteristic, bool isLocalEnforcement = false);

        /// <summary>
        /// Execute a profile.
        /// </summary>
        /// <param name="profileGroupId">profile group id.</param>
        /// <param name="isLocalEnforcement"> Flag representing Local Profile.</param>
        /// <returns>execution result.</returns>
        Task<ExecutionResult> InstallProfileAsync(string profileGroupId, bool isLocalEnforcement = false);

        /// <summary>
        /// UnInstall profile from the host machine.
        /// </summary>
        /// <param name="characteristic">characteristic entity.</param>
        /// <returns>execution result.</returns>
        Task<ExecutionResult> UnInstallProfileAsync(Characteristic characteristic);

        /// <summary>
        /// UnInstall profile from the host machine.
        /// </summary>
        /// <param name="profileGroupId">profile group id.</param>
        /// <returns>execution result.</returns>
        Task<ExecutionResult> UnInstallProfileAsync(string profileGroupId);

        /// <summary>
        /// Process IPC Install Profile Request.
        /// </summary>
        /// <param name="ipcProfileEntity"> IPC profile entity.</param>
        /// <returns>execution result.</returns>
        Task<ExecutionResult> InstallProfileUsersProcessAsync(IpcEntity ipcProfileEntity);

        /// <summary>
        /// Process IPC Uninstall Profile Request.
        /// </summary>
        /// <param name="ipcProfileEntity"> IPC profile entity.</param>
        /// <returns>execution result.</returns>
        ExecutionResult UninstallProfileUsersProcess(IpcEntity ipcProfileEntity);
    }
}
