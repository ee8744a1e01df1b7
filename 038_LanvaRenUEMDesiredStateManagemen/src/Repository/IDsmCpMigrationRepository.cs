/*
 * Declares two migration writes, for overrides and for actions, each taking a read-only batch of
 * migration entities and a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity.Migration;

namespace LanvaRen.UEM.DesiredStateManagement.Repository
{
    public interface IDsmCpMigrationRepository
    {
        Task MigrateOverridesAsync(IReadOnlyList<OverrideMigrationEntity> overrides, CancellationToken cancellationToken);

        Task MigrateActionsAsync(IReadOnlyList<ActionMigrationEntity> actions, CancellationToken cancellationToken);
    }
}
