/*
 * Declares an async lookup of the `MigrationStatus` for one organization group, returned inside a
 * `Result` wrapper.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Result.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Settings;

public interface IMigrationStatusProvider
{
    Task<Result<MigrationStatus>> GetMigrationStatusAsync(Guid organizationGroupUuId);
}
