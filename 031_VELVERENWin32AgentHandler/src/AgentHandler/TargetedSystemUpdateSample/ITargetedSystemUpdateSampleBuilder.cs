using System.Collections.Generic;
using System.Threading.Tasks;

using EvviNo.Hub.HubApi.TargetedUpdates;

namespace AgentHandler.TargetedSystemUpdateSample
{
    /// <summary>
    /// Produces the payload as a string for the sender.
    /// </summary>
    public interface ITargetedSystemUpdateSampleBuilder
    {
        /// <summary>
        /// Builds a sample payload to be sent to the server using the given list of targeted update data.
        /// </summary>
        Task<string> BuildSelectiveUpdateSamplePayloadAsync(IEnumerable<TargetedSystemUpdateData> updateDataList);

        /// <summary>
        /// Builds a sample payload to be sent to the server using all the available update data.
        /// </summary>
        Task<string> BuildFullUpdateSamplePayloadAsync();
    }
}
