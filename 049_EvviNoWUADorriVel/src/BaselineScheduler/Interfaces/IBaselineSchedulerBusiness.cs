/*
 * Lists the baseline scheduler operations: reading the sample interval, applying, reapplying and
 * clearing baselines, checking for them, and settling those pending a reboot or logout.
 */
using System.Threading.Tasks;

namespace EvviNo.WUA.DorriVel.BaselineScheduler.Interfaces
{
    public interface IBaselineSchedulerBusiness
    {
        Task<int> GetDataSampleIntervalAsync();

        Task ExecuteBaselineAsync();

        Task ApplyBaselineOnceLgpoExecutableInstalled();

        Task<bool> IsBaselineExistAsync();

        Task<bool> ClearBaselinesAsync();

        Task ReapplyBaselineAsync(bool forceReapply = false);

        Task ApplyUserBaselineAsync();

        Task<bool> IsFailedCustomBaselineExistAsync();

        Task UpdatePendingRebootBaselinesAsync();

        Task UpdatePendingLogoutBaselinesAsync();
    }
}
