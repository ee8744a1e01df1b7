/*
 * Fetches the assignment payload (app metadata) of applications. Held here, beside its only
 * implementation (EvviNo.Hub.DeviceManagementResources.Apps.ApplicationPayloadProvider), since
 * the workflow part that holds the rest of this namespace uses this one.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.AppMetadata;
using EvviNo.Hub.DeviceManagementResources.Apps;
using EvviNo.Hub.Win32Agent.Common.FuncResult;

namespace EvviNo.Hub.Win32Agent.Workflow.ApplicationProvider
{
    public interface IApplicationPayloadProvider
    {
        Task<Result<(IEnumerable<AppMetadataResponse>, bool)>> GetApplicationPayloadAsync(IList<Guid> applicationIdentifiers, AssignmentType assignmentType);
    }
}
