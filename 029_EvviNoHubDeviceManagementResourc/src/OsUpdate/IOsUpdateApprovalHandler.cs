using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceManagementResources.Updates.Entities;

namespace EvviNo.Hub.DeviceManagementResources.OsUpdate
{
    /// <summary>
    /// Queues OS updates for approval, one result per request.
    /// </summary>
    public interface IOsUpdateApprovalHandler
    {
        Task<IEnumerable<OsUpdateApprovalResult>> ApproveOsUpdateAsync(IEnumerable<OsUpdateApprovalRequest> osUpdateApprovalRequest);
    }
}
