using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceManagementResources.Apps.Entities;

namespace EvviNo.Hub.DeviceManagementResources.Apps.DmApplications;

/// <summary>
/// Handle the "DmApplication" installation
/// </summary>
public interface IDmApplicationInstaller
{
    Task<IEnumerable<ApplicationResult>> InstallApplicationAsync(IEnumerable<ApplicationProcessingRequest> applicationInstallRequests, AssignmentType assignmentType, Guid userUuid);
}
