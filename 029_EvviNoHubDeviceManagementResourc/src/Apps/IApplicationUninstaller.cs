/*
 * Contract for DmApplicationUninstaller: a batch of requests and a user UUID in, one
 * ApplicationResult per app out.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvviNo.Hub.DeviceManagementResources.Apps;

public interface IApplicationUninstaller
{
    Task<IEnumerable<Entities.ApplicationResult>> UnInstallApplicationAsync(
        IEnumerable<Entities.ApplicationProcessingRequest> applicationUnInstallRequests, Guid userUuid);
}
