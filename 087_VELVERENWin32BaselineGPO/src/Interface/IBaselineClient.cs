/*
 * Declares the asynchronous operations a baseline client offers. Callers can process handlers (all
 * at once or for one named process), check for existing or failed baselines, clear or uninstall
 * baselines, wait for execution to finish, and move pending reboot or logout states to success.
 * Baselines delivered through desired-state resources or already present on the device are handled
 * by their own entry points.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using VELVEREN.Win32.BaselineGPO.Model;

namespace VELVEREN.Win32.BaselineGPO.Interface
{
    public interface IBaselineClient
    {
        Task ProcessHandlersAsync(bool reapply = false);

        /// <summary>
        /// This overload adds a process name; all three flags default to false, so passing only the
        /// name neither reapplies nor limits the work to the user session.
        /// </summary>
        Task ProcessHandlersAsync(string processName, bool reapply = false, bool forceReapply = false, bool onlyApplyUserSession = false);

        Task<bool> IsLgpoBaselineExistAsync();

        Task<bool> ClearBaselinesAsync();

        Task<bool> IsFailedCustomBaselineExistAsync();

        Task UninstallAllBaselinesAsync();

        Task WaitForExecutionAsync();

        Task UpdatePendingRebootAndLogoutToSuccessAsync(string processName, bool checkReboot, bool checkLogout, string baselineProcessSource);

        Task ProcessBaselinesIfDeliveredViaDsmAsync(List<DesiredResource> desiredBaselineResources, DeviceStateEntity deviceStateEntity, bool triggeredByReassignment);

        Task ProcessExistingBaselinesAsync(BaselineConfiguration baselineConfiguration);
    }
}
