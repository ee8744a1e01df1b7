using VELVEREN.Win32.BaselineGPO.Model;

namespace VELVEREN.Win32.BaselineGPO.Interface
{
    /// <summary>
    /// Provides operations to interact with the Baseline API endpoints.
    /// </summary>
    public interface IBaselineApiService
    {
        /// <summary>
        /// Sends the specified baseline status information to the API asynchronously.
        /// </summary>
        /// <param name="baselineStatusPayload">The payload containing baseline status details to be updated on the server.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        Task UpdateBaselineStatusAsync(BaselineStatusPayload baselineStatusPayload);

        /// <summary>
        /// Retrieves the current baseline payload from the server asynchronously.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation. The task result contains baseline payload information.</returns>
        Task<Baselines> GetBaselinePayloadAsync();

        /// <summary>
        /// Retrieves baseline metadata from the API based on the provided request.
        /// </summary>
        /// <param name="metadataRequest">Metadata request containing criteria for filtering baseline metadata.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains a list of baseline metadata.</returns>
        Task<List<BaselineMetadata>> GetBaselineMetadataAsync(BaselineMetadataRequest metadataRequest);
    }
}
