/*
 * Declares how baseline statuses are read and saved. Reads return all statuses, only non-removed
 * ones, those relevant to a configuration, a single one by ID (nullable), or device-state
 * entities. Writes record success, failure, prerequisite failures or batches of statuses. Most
 * write methods also take whether the run was in an active user session and whether DSM baseline
 * delivery is enabled.
 */
using Core.Model;
using Core.Model.Baseline;
using VELVEREN.Win32.BaselineGPO.Model;

namespace VELVEREN.Win32.BaselineGPO.Interface
{
    public interface IBaselineStatusService
    {
        Task<List<BaselineStatusModel>> GetBaselineStatusesAsync();

        Task<List<BaselineStatusModel>> GetNonRemovedBaselineStatusesAsync();

        Task<List<BaselineStatusModel>> GetRelevantBaselineStatusesAsync(BaselineConfiguration baselineConfiguration);

        /// <summary>
        /// Returns null when no status is found for the ID.
        /// </summary>
        Task<BaselineStatusModel?> GetBaselineStatusAsync(string baselineId);

        Task<List<BaselineEntity>> GetBaselineDeviceStateEntityAsync();

        /// <summary>
        /// The error code defaults to 0 and the message defaults to empty when the caller supplies
        /// neither.
        /// </summary>
        Task SaveStatusAsync(PayloadResult payloadResult, Status status, bool ranInActiveUserSession, bool isBaselineViaDsmFeatureEnabled, int errorCode = 0, string errorMessage = "");

        /// <summary>
        /// Failures are keyed by baseline Guid, so each baseline maps to at most one failure model.
        /// </summary>
        Task SavePrerequisiteFailuresAsync(List<PayloadResult> baselines, Dictionary<Guid, PrerequisiteFailureModel> failures, bool ranInActiveUserSession, bool isBaselineViaDsmFeatureEnabled);

        Task SaveBaselineStatusesAsync(List<Baseline> baselines, List<PayloadResult> payloadResults, bool ranInActiveUserSession, bool isBaselineViaDsmFeatureEnabled);

        /// <summary>
        /// Returns the Status it saved; the existing status model may be null.
        /// </summary>
        Task<Status> SaveSuccessStatusAsync(PayloadResult payloadResult, BaselineStatusModel? baselineStatusModel, BaselineConfiguration baselineConfig);

        /// <summary>
        /// Unlike SaveStatusAsync, the error code and message have no defaults and must always be
        /// passed.
        /// </summary>
        Task SaveFailureStatusAsync(PayloadResult payloadResult, Exception exception, bool isActiveUserSession, bool isBaselineViaDsmFeatureEnabled, int errorCode, string errorMessage);

        Task UpdateBaselineHashAndIdAsync(List<BaselineStatusModel> baselineStatusModels, List<PayloadResult> payloadResults);
    }
}
