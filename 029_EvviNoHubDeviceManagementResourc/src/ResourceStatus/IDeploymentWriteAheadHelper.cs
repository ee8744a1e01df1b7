/*
 * Keeps the status of app deployments in the write-ahead store until it has been reported.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceManagementResources.ResourceStatus.Entities;

namespace EvviNo.Hub.DeviceManagementResources.ResourceStatus
{
    public interface IDeploymentWriteAheadHelper
    {
        Task PersistAppsStatusAsync(Guid resourceUuid, string appName, ResourceActionType actionType, ResourceActionStatus actionStatus);

        Task PersistAppsStatusManyAsync(IEnumerable<(Guid resourceUuid, string appName, ResourceActionType actionType, ResourceActionStatus actionStatus)> items);
    }
}
