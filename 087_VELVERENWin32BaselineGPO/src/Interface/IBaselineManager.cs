/*
 * Declares the steps a baseline manager performs on a BaselineRequest: preparing it, creating
 * master backups, deciding on and running a revert, installing, and post-install actions.
 * Uninstalling takes no request.
 */
using VELVEREN.Win32.BaselineGPO.Model;

namespace VELVEREN.Win32.BaselineGPO.Interface
{
    public interface IBaselineManager
    {
        Task<bool> PrepareBaselineRequestAsync(BaselineRequest request);

        Task<bool> CreateMasterBackUpsAsync(BaselineRequest request);

        bool IsRevertRequired(BaselineRequest request);

        void RevertAll(BaselineRequest request);

        Task InstallBaselinesAsync(BaselineRequest request);

        Task PerformPostInstallationActionsAsync(BaselineRequest request);

        Task UninstallBaselinesAsync();
    }
}
