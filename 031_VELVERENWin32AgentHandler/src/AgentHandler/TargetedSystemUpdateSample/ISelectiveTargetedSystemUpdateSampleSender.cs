using System.Collections.Generic;
using System.Threading.Tasks;

using EvviNo.Hub.HubApi.TargetedUpdates;

namespace AgentHandler.TargetedSystemUpdateSample
{
    /// <summary>
    /// Sends results only for the listed updates rather than the full set.
    /// </summary>
    public interface ISelectiveTargetedSystemUpdateSampleSender
    {
        /// <summary>
        /// Sends only the targeted update result samples given in the provided list of targeted updates.
        /// </summary>
        Task<bool> SendSelectiveTargetedUpdateSampleAsync(IEnumerable<TargetedSystemUpdateData> updateDataList);
    }
}
