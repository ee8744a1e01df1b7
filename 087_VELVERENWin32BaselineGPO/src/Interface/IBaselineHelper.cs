/*
 * Declares helper operations used around baseline handling. Through this helper, callers fetch
 * payloads and metadata, unzip and copy baseline archives, and check them. They can also start the
 * LGPO, SecEdit and AuditPol processes, pass messages over a pipe to a UEM executable, and query
 * the session and feature state. The status hash can be computed, read and saved, and desired
 * baseline UUIDs are stored and read per enrollment user.
 */
using Core.Model;
using VELVEREN.Win32.BaselineGPO.Model;

namespace VELVEREN.Win32.BaselineGPO.Interface
{
    public interface IBaselineHelper
    {
        Task<Baselines> GetBaselinePayloadAsync();

        void UnZipFile(string filePath);

        Task UpdateBaselineStatusAsync(BaselineStatusPayload baselineStatusPayload);

        /// <summary>
        /// The caller supplies the action, the wait between attempts and the attempt limit; the
        /// returned Task completes when the retry handling ends.
        /// </summary>
        Task RetryAsync(Func<Task> action, TimeSpan retryInterval, int maxAttempts);

        /// <summary>
        /// Returns a bool result; the user session ID is passed as a string, and revertLatest is
        /// false unless requested.
        /// </summary>
        bool ExecuteUemProcessWithPipeStream(string messageContent, string userSessionId, string executablePath, bool isMachinePolicy, bool revertLatest = false);

        /// <summary>
        /// Arguments are optional and default to null, as they also do for the SecEdit and AuditPol
        /// starters below.
        /// </summary>
        bool StartLgpoProcess(string executablePath, string? arguments = null);

        bool StartSecEditProcess(string executablePath, string? arguments = null);

        bool StartAuditPolProcess(string executablePath, string? arguments = null);

        string GetCurrentProcessName();

        Task<string> GetDeviceUUIDAsync();

        /// <summary>
        /// Takes the target folder, a per-file-type subfolder and a metadata name, and reports the
        /// outcome as a bool.
        /// </summary>
        bool CreateFolderForGPOFileType(string targetFolder, string fileTypeTargetFolder, string metaDataName);

        void CopyZipFile(PayloadResult response, string baselineFolder, string targetFolder = "");

        bool ContainsMetadataFile(string targetFolder);

        /// <summary>
        /// Takes status models and payload results together, mirroring the method of the same
        /// signature on the status service.
        /// </summary>
        Task UpdateBaselineHashAndIdAsync(List<BaselineStatusModel> baselineStatusModels, List<PayloadResult> payloadResults);

        Task<bool> CanApplyBaselinesWithNoUserSessionAsync();

        Task<bool> IsBaselineProfileCoexistenceFeatureEnabledAsync();

        /// <summary>
        /// Returns a set of Status values, so lookups are by membership and duplicates cannot
        /// appear.
        /// </summary>
        HashSet<Status> GetAppliedAndFailedStatuses();

        HashSet<Status> GetAppliedStatuses();

        Task<bool> IsActiveUserSessionAsync();

        Task<bool> IsBaselineZipAlreadyDownloadedAsync(string baselineUuid);

        bool IsBaselineZipValid(BaselineStatusModel savedBaseline);

        /// <summary>
        /// Computing a hash, reading the applied one and saving one are separate calls, so a caller
        /// can compare the computed value with the stored value before saving.
        /// </summary>
        Task<string> ComputeBaselineStatusHashAsync();

        Task<string> GetAppliedStatusHashAsync();

        Task SaveAppliedStatusHashAsync(string computedHash);

        Task<List<BaselineMetadata>> GetBaselineMetadataAsync(BaselineMetadataRequest metadataRequest);

        Task<bool> IsBaselineDeliveryViaDsmSupported();

        Task SaveDesiredBaselinesForUserAsync(Guid enrollmentUserUuid, List<Guid> baselineUuids);

        /// <summary>
        /// The user UUID is taken here as a string, while the save call above takes a Guid.
        /// </summary>
        Task<List<Guid>> GetDesiredBaselineUuidsForUserAsync(string enrollmentUserUuid);
    }
}
