using System.Threading;
using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication
{
    /// <summary>
    /// Defines the prerequisites and checks for retrieving entitlement details, hub configuration from relevant sources via web socket connection by hub service
    /// </summary>
    public interface IClientCommunicationPreRequisite
    {
        /// <summary>
        /// Executes defined validations based on the given location coming from middleware, which inturn decides to make server calls for retrieving entitlement details, hub config etc
        /// </summary>
        /// <param name="location">location is given from middleware, the location will be lunch, login, foreground, background etc </param>
        /// <param name="cancellationToken">given cancellation token for aborting the current process</param>
        /// <returns>boolean indicating whether to retrieve the value from server or not</returns>
        Task<bool> RequisiteAsync(string location, CancellationToken cancellationToken);
    }
}
