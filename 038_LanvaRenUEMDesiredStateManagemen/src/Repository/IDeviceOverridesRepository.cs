/*
 * Declares bulk write operations on a device's overrides: upsert a batch, or delete all or a
 * chosen set for one tenant, device and user.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Repository
{
    public interface IDeviceOverridesRepository
    {
        Task BulkUpsertAsync(IReadOnlyList<Override> models, CancellationToken cancellationToken);

        Task DeleteAllAsync(Guid tenantUuid, Guid deviceUuid, Guid userUuid, CancellationToken cancellationToken);

        /// <summary>
        /// Takes override ids, unlike DeleteAllAsync.
        /// </summary>
        Task BulkDeleteAsync(Guid tenantUuid, Guid deviceUuid, Guid userUuid, IEnumerable<long> overrideIds,
            CancellationToken cancellationToken);
    }
}
