/*
 * Declares migration of batches of override entities and action entities, with each call returning
 * a boolean asynchronously.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity.Migration;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Migration
{
    public interface IDsmCpMigrationService
    {
        Task<bool> MigrateOverridesAsync(IReadOnlyList<OverrideMigrationEntity> overrides, CancellationToken cancellationToken);

        Task<bool> MigrateActionsAsync(IReadOnlyList<ActionMigrationEntity> actions, CancellationToken cancellationToken);
    }
}
