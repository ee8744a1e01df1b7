/*
 * Declares ways to build a nullable BaselineRequest from a BaselineConfiguration: normally
 * (optionally forced offline), from a list of desired baseline GUIDs, or for baselines already on
 * the device. It also declares checks and updates on existing baselines.
 */
using Core.Model;
using VELVEREN.Win32.BaselineGPO.Model;

namespace VELVEREN.Win32.BaselineGPO.Interface
{
    public interface IBaselinePayloadHelper
    {
        Task<BaselineRequest?> GetBaselineRequestAsync(BaselineConfiguration baselineConfiguration, bool forceOffline = false);

        Task<BaselineRequest?> GetBaselineRequestIfDsmEnabledAsync(BaselineConfiguration baselineConfiguration, List<Guid> desiredBaselineUuids);

        Task<BaselineRequest?> GetBaselineRequestForExistingBaselinesAsync(BaselineConfiguration baselineConfiguration);

        /// <summary>
        /// Generic over both element types, so device-state and desired-state collections of any
        /// types can be passed.
        /// </summary>
        void UpdateAllBaselinesUnassignedRegistryKey<TDeviceState, TDesiredState>(IEnumerable<TDeviceState> baselinesInDevice, IEnumerable<TDesiredState> desiredBaselines);

        /// <summary>
        /// Returns one bool for the whole list of status models.
        /// </summary>
        bool AreExistingBaselineZipsValid(List<BaselineStatusModel> baselineStatusModels);
    }
}
