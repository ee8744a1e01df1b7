/*
 * Serves the override repository from LiteDB storage obtained from the injected IDbContext,
 * turning stored entities into Override models with ToOverrideModel and back with
 * ToOverrideEntity. Most reads load every stored override, convert them and apply the caller's
 * expression in memory through AsQueryable, so filters run as LINQ to Objects, not as database
 * queries. The expression-based LoadAllAsync and DeleteAsync overloads are the shared paths that
 * the device, user and tenant overloads build predicates for, and in those predicates an override
 * with no TenantUuid matches any tenant. Each method that touches storage opens and disposes its
 * own context.
 */
namespace Provider.LiteDB
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading;
    using System.Threading.Tasks;

    using LanvaRen.UEM.DesiredStateManagement.Entity;
    using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
    using LanvaRen.UEM.DesiredStateManagement.Repository;


    using Storage.Common;
    using Storage.Contexts;
    using Storage.Repositories;

    using EvviNo.Hub.Logging;

    using OverrideStatus = LanvaRen.UEM.DesiredStateManagement.Entity.OverrideStatus;

    public class OverrideProvider : IOverrideRepository
    {
        private readonly IDbContext dbContext;

        public OverrideProvider(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        public Task<bool> DeleteAsync(QueryFilterAttributeModel deviceContext, IEnumerable<Guid> resourceUuids, CancellationToken cancellationToken)
        {
            // Materializes the sequence once so the predicate's Contains does not re-enumerate the
            // caller's source for every stored override.
            IList<Guid> resourceUuidList = resourceUuids as IList<Guid> ?? resourceUuids.ToList();
            return this.DeleteAsync(o => resourceUuidList.Contains(o.ResourceUuid) && o.DeviceUuid == deviceContext.DeviceUuid && o.UserUuid == deviceContext.UserUuid && (o.TenantUuid == null || o.TenantUuid == deviceContext.TenantUuid), cancellationToken);
        }

        /// <summary>
        /// Filters converted models in memory, then passes the matches to the entity overload,
        /// which opens its own context and reloads all rows to find them by OverrideId.
        /// </summary>
        public async Task<bool> DeleteAsync(Expression<Func<Override, bool>> query, CancellationToken cancellationToken)
        {
            using ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext();
            List<Override> overridesToDelete = (await storageContext.OverrideRepository.GetAllAsync().ConfigureAwait(false))
                                               .Select(x => x.ToOverrideModel())
                                               .AsQueryable()
                                               .Where(query)
                                               .ToList();
            return await this.DeleteAsync(overridesToDelete, cancellationToken).ConfigureAwait(false);
        }

        public async Task<bool> DeleteAsync(IEnumerable<Override> entities, CancellationToken cancellationToken)
        {
            using ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext();
            var overrideModel = await storageContext.OverrideRepository.GetAllAsync().ConfigureAwait(false);

            // Stored rows are matched by Id against each entity's OverrideId; entities with no
            // stored row are ignored. overrideIds is a lazy Select, so it is re-evaluated for
            // every stored row checked.
            var overrideIds = entities.Select(x => x.OverrideId); 
            var overridesToDelete = overrideModel.Where(x => overrideIds.Contains(x.Id)).ToList();

            // Yields true whenever the repository reports a non-negative count, so deleting zero
            // rows also returns true.
            return await storageContext.OverrideRepository.DeleteManyAsync(overridesToDelete) >= 0;
        }

        /// <summary>
        /// Purges UEM overrides in terminal states for the given user, device and resource triples
        /// and returns the deleted rows as models; null or empty input, no candidates, no matches
        /// or a zero delete count each give an empty list.
        /// </summary>
        public async Task<List<Override>> DeleteAsync(IEnumerable<QueryFilterWithResourceAttributeModel> userDeviceResourceUuids, CancellationToken cancellationToken)
        {
            if (userDeviceResourceUuids == null || !userDeviceResourceUuids.Any())
            {
                return new List<Override>();
            }

            using ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext();

            string overrideTypeToPurge = OverrideType.Uem.ToString();

            // Status is stored as the enum's name, so terminal states are compared as strings.
            HashSet<string> terminalStates = new HashSet<string>
                                             {
                                                 OverrideStatus.AcknowledgementReceived.ToString(),
                                                 OverrideStatus.TimedOut.ToString(),
                                                 OverrideStatus.FAILED.ToString()
                                             };

            // A tuple set gives constant-time membership checks; the key holds user, device and
            // resource only, so the match does not look at TenantUuid.
            var userDeviceTenantResourceKeys = new HashSet<(Guid UserUuid, Guid DeviceUuid, Guid ResourceUuid)>(
                userDeviceResourceUuids.Select(resourceFilter => (
                    resourceFilter.QueryFilterModel.UserUuid,
                    resourceFilter.QueryFilterModel.DeviceUuid,
                    resourceFilter.ResourceUuid)));

            // The storage query narrows by type and status first; the triple match runs afterwards
            // in memory because the stored UUIDs are strings that are parsed before comparing.
            var overrides = await storageContext.OverrideRepository.GetManyAsync(o =>
                    o.OverrideType == overrideTypeToPurge &&
                    terminalStates.Contains(o.Status))
                .ConfigureAwait(false);

            if (!overrides.Any())
            {
                return new List<Override>();
            }

            // Guid.Parse throws FormatException if any candidate holds an invalid UUID string,
            // which ends the call before the delete runs.
            var overridesToDelete = overrides.Where(o => userDeviceTenantResourceKeys.Contains((
                Guid.Parse(o.UserUuid),
                Guid.Parse(o.DeviceUuid),
                Guid.Parse(o.ResourceUuid)))).ToList();

            if (overridesToDelete.Count == 0)
            {
                return new List<Override>();
            }

            // Delete all in a single batch
            var deletedCount = await storageContext.OverrideRepository.DeleteManyAsync(overridesToDelete)
                .ConfigureAwait(false);

            // Return the original Override objects (before deletion)
            return deletedCount > 0
                ? overridesToDelete.Select(o => o.ToOverrideModel()).ToList()
                : new List<Override>();
        }

        public Task<List<Override>> FilterAndLoadAllOverrideAsync(QueryFilterAttributeModel filterAttributes, DateTime enrollmentDate, CancellationToken cancellationToken)
        {
            // enrollmentDate is not used by the predicate, so the result equals
            // LoadAllOverrideAsync with the same filter attributes.
            return this.LoadAllAsync(x => x.DeviceUuid == filterAttributes.DeviceUuid && x.UserUuid == filterAttributes.UserUuid && (x.TenantUuid == null || x.TenantUuid == filterAttributes.TenantUuid), cancellationToken);
        }

        public async Task<List<Override>> LoadAllAsync(Expression<Func<Override, bool>> query, CancellationToken cancellationToken)
        {
            using ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext();
            // Every stored override is loaded and converted before filtering, so cost grows with
            // the whole table, not with the number of matches.
            return (await storageContext.OverrideRepository.GetAllAsync().ConfigureAwait(false)).Select(x => x.ToOverrideModel()).AsQueryable().Where(query).ToList();
        }

        public async Task<List<Override>> LoadAllAsync(IEnumerable<QueryFilterAttributeModel> userDeviceUuids, CancellationToken cancellationToken)
        {
            using ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext();
            // Keeps an override that matches any one of the user, device and tenant filters; an
            // empty filter collection returns an empty list.
            return (await storageContext.OverrideRepository.GetAllAsync().ConfigureAwait(false)).Select(x => x.ToOverrideModel())
                                                                        .AsQueryable().Where(x => userDeviceUuids.Any(uuids => x.UserUuid == uuids.UserUuid && x.DeviceUuid == uuids.DeviceUuid && (x.TenantUuid == null || x.TenantUuid.Value == uuids.TenantUuid)))
                                                                        .ToList();
        }

        public Task<List<Override>> LoadAllAsync(IEnumerable<QueryFilterWithResourceVersionTargetAttributeModel> overrideFilterAttributeModels, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public async Task<List<Override>> LoadAllAsync(IEnumerable<QueryFilterWithResourceAttributeModel> userDeviceResourceUuids, CancellationToken cancellationToken)
        {
            using ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext();
            // Resource must match as well as user and device, with tenant following the same
            // null-matches-any rule.
            return (await storageContext.OverrideRepository.GetAllAsync().ConfigureAwait(false)).Select(x => x.ToOverrideModel())
                                                                        .AsQueryable().Where(x => userDeviceResourceUuids.Any(uuids => x.UserUuid == uuids.QueryFilterModel.UserUuid && x.DeviceUuid == uuids.QueryFilterModel.DeviceUuid && x.ResourceUuid == uuids.ResourceUuid && (x.TenantUuid == null || x.TenantUuid.Value == uuids.QueryFilterModel.TenantUuid))).ToList();
        }

        public async Task<List<Override>> LoadAllAsync(IEnumerable<QueryFilterWithSourceAttributeModel> userDeviceUuidsAndSource, CancellationToken cancellationToken)
        {
            using ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext();
            // Source type and SourceInfo.Identifier are compared ignoring case; string.Equals
            // treats two nulls as equal.
            return (await storageContext.OverrideRepository.GetAllAsync().ConfigureAwait(false)).Select(x => x.ToOverrideModel()).AsQueryable().Where(x => userDeviceUuidsAndSource.Any(uuids =>
                                                                                                             x.UserUuid == uuids.QueryFilterModel.UserUuid && x.DeviceUuid == uuids.QueryFilterModel.DeviceUuid &&
                                                                                                             string.Equals(x.Source, uuids.Source.Type, StringComparison.OrdinalIgnoreCase) &&
                                                                                                             string.Equals(x.SourceInfo.Identifier, uuids.Source.SourceInfo.Identifier, StringComparison.OrdinalIgnoreCase) &&
                                                                                                             (x.TenantUuid == null || x.TenantUuid.Value == uuids.QueryFilterModel.TenantUuid))).ToList();
        }

        public Task<IEnumerable<Override>> LoadAllByQueryFiltersAsync(Guid userUuid, Guid deviceUuid, Guid tenantUuid, IReadOnlyDictionary<string, IReadOnlyCollection<string>> filters, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public Task<List<Override>> LoadAllByTenantAndSourceAsync(Guid tenantUuid, string source, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// deviceUuids is enumerated once per stored override, so a list or set avoids re-running a
        /// lazy source.
        /// </summary>
        public Task<List<Override>> LoadAllOverrideAsync(IEnumerable<Guid> deviceUuids, CancellationToken cancellationToken) => this.LoadAllAsync(x => deviceUuids.Contains(x.DeviceUuid), cancellationToken);

        public Task<List<Override>> LoadAllOverrideAsync(QueryFilterAttributeModel filterAttributes, CancellationToken cancellationToken)
        {
            return this.LoadAllAsync(x => x.DeviceUuid == filterAttributes.DeviceUuid && x.UserUuid == filterAttributes.UserUuid && (x.TenantUuid == null || x.TenantUuid == filterAttributes.TenantUuid), cancellationToken);
        }

        public async Task<bool> SaveAsync(IEnumerable<Override> entities, CancellationToken cancellationToken)
        {
            using ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext();
            // Starts true so empty input returns true; every insert is attempted even after one
            // fails, and any failure makes the result false.
            bool result = true;
            foreach (Override entity in entities)
            {
                result &= await storageContext.OverrideRepository.InsertAsync(entity.ToOverrideEntity()).ConfigureAwait(false);
            }

            return result;
        }

        public async Task<bool> UpdateAsync(IEnumerable<Override> entities, CancellationToken cancellationToken)
        {
            using ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext();
            var queryable = await storageContext.OverrideRepository.GetAllAsync().ConfigureAwait(false);
            bool result = true;
            foreach (Override entity in entities)
            {
                // Looks up by Id among rows loaded once up front; an entity with no stored row is
                // skipped and leaves the result unchanged.
                var o = queryable.FirstOrDefault(x => x.Id == entity.OverrideId);
                if (o != null)
                {
                    o.UpdateOverride(entity);
                    result &= await storageContext.OverrideRepository.UpdateAsync(o).ConfigureAwait(false);
                }
            }

            return result;
        }

        public Task UpdateCompliantRuleOverridesAsync(IEnumerable<Override> entities, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public async Task<bool> UpdateStatusAsync(IEnumerable<Override> entities, OverrideStatus newStatus, CancellationToken cancellationToken)
        {
            using ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext();

            var queryable = await storageContext.OverrideRepository.GetAllAsync().ConfigureAwait(false);
            var result = true;
            foreach (var entity in entities)
            {
                // Matches rows by parsed resource, device and user UUIDs, an exact Source string,
                // and a SourceInfo string containing both the identifier and the name ignoring
                // case; one entity can match several rows, and each match gets the new status.
                var overrides = queryable.Where(x => Guid.Parse(x.ResourceUuid) == entity.ResourceUuid && Guid.Parse(x.DeviceUuid) == entity.DeviceUuid && Guid.Parse(x.UserUuid) == entity.UserUuid && x.Source == entity.Source && x.SourceInfo.IndexOf(entity.SourceInfo.Identifier, StringComparison.OrdinalIgnoreCase) >= 0 && x.SourceInfo.IndexOf(entity.SourceInfo.Name, StringComparison.OrdinalIgnoreCase) >= 0);
                foreach (var o in overrides)
                {
                    // Written as the enum's name, the same form the purge above compares against
                    // its terminal states.
                    o.Status = newStatus.ToString();
                    result &= await storageContext.OverrideRepository.UpdateAsync(o);
                }
            }

            return result;
        }
    }
}
