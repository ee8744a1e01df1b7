/*
 * Reports deployment results to the server and resends those kept from earlier sessions.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceManagementResources.ResourceStatus.Entities;

namespace EvviNo.Hub.DeviceManagementResources.ResourceStatus
{
    public interface IDeploymentStatusReporter
    {
        Task SendStatus(IReadOnlyCollection<ResourceStatusRequestV1Model> resourceStatusRequestV1Model);

        Task FlushPendingStatusAsync();
    }
}
