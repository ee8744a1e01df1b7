/*
 * The install counterpart of IApplicationUninstaller. It takes a batch, an assignment type and a
 * user UUID and returns one ApplicationResult per app. Two predicates classify an
 * ApplicationStatusReason as failed or installing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceManagementResources.Apps.Entities;

namespace EvviNo.Hub.DeviceManagementResources.Apps;

public interface IApplicationInstaller
{
    Task<IEnumerable<ApplicationResult>> InstallApplicationAsync(
        IEnumerable<ApplicationProcessingRequest> applicationInstallRequests, AssignmentType assignmentType,
        Guid userUuid);

    bool CheckIfApplicationInstallFailed(ApplicationStatusReason statusReason);

    bool CheckIfApplicationInstalling(ApplicationStatusReason statusReason);
}
