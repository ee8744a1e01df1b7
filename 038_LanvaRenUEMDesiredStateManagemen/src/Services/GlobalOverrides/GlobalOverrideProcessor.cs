/*
 * Removes overrides that global DELETE overrides cancel, both from storage and from the list
 * handed back to the caller. ProcessGlobalOverridesAsync collects the resource UUIDs of DELETE
 * global overrides and derives one user/device/tenant scope from the incoming overrides. It then
 * asks IOverrideRepository to delete those resources within that scope and filters the same UUIDs
 * out of the returned sequence. A failure in the delete step is logged and does not stop the
 * filtering.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.GlobalOverride;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Repository;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.GlobalOverrides
{
    /// <summary>
    /// Implementation for processing incoming, global overrides
    /// </summary>
    public class GlobalOverrideProcessor : IGlobalOverrideProcessor
    {
        private readonly IOverrideRepository overrideRepository;
        private readonly ILogger<GlobalOverrideProcessor> logger;

        /// <summary>
        /// Constructor
        /// </summary>
        public GlobalOverrideProcessor(IOverrideRepository overrideRepository, ILogger<GlobalOverrideProcessor> logger)
        {
            this.overrideRepository = overrideRepository;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<OverrideModel>> ProcessGlobalOverridesAsync(Guid tenantUuid, List<GlobalOverrideEntity> globalOverrides, IEnumerable<OverrideModel> overrides, CancellationToken cancellationToken)
        {
            // With no global overrides or no incoming overrides there is nothing to cancel, so the
            // input is returned unchanged, even when it is null.
            if (globalOverrides == null || overrides == null || !globalOverrides.Any() || !overrides.Any())
                return overrides;
                
            // Only DELETE entries count, and other action types in globalOverrides are ignored
            // here. Duplicate resource UUIDs are kept as listed.
            var resourceUuidsToDelete = globalOverrides
                .Where(globalOverrideEntity => globalOverrideEntity.ActionType == ActionType.DELETE)
                .Select(globalOverrideEntity => globalOverrideEntity.ResourceUuid)
                .ToList();
            try
            {
                // Picks the first user/device/tenant combination in which all three UUIDs are
                // non-empty. For example, overrides grouped into (U, Empty, T) and (U, D, T) yield
                // (U, D, T). If no group qualifies, the result is null and the repository delete
                // is skipped.
                var deviceContext = overrides
                .GroupBy(o => new { o.UserUuid, o.DeviceUuid, o.TenantUuid })
                .Select(g => new QueryFilterAttributeModel
                {
                    UserUuid = g.Key.UserUuid,
                    DeviceUuid = g.Key.DeviceUuid,
                    TenantUuid = g.Key.TenantUuid
                })
                .FirstOrDefault(dc => dc.UserUuid != Guid.Empty && dc.DeviceUuid != Guid.Empty && dc.TenantUuid != Guid.Empty);

                // Both a scope and at least one UUID are required before storage is touched.
                if (deviceContext != null && resourceUuidsToDelete.Count > 0)
                {
                    await overrideRepository.DeleteAsync(deviceContext, resourceUuidsToDelete, cancellationToken).ConfigureAwait(false);

                    // The guard keeps the projections and the argument array from being built when
                    // Information logging is off.
                    if (logger.IsEnabled(LogLevel.Information))
                    {
                        logger.LogInformation("Following resource uuids are deleted : {@ResourceUuids} with Global overrides : {GlobalOverrides}. " +
                            "Input Overrides : {Overrides}, tenantUuid: {TenantUuid}, deviceUuid: {DeviceUuid} and userUuid: {UserUuid}",
                            resourceUuidsToDelete,
                            globalOverrides.Select(g => new
                            {
                                g.ResourceUuid,
                                g.ActionType,
                                g.GlobalOverrideUuid
                            }),
                            overrides.Select(o => new
                            {
                                o.ResourceUuid,
                                o.ActionType,
                                o.Version,
                                o.ResourceIdentifier
                            }),
                            deviceContext.TenantUuid,
                            deviceContext.DeviceUuid,
                            deviceContext.UserUuid);
                    }
                }

            }
            catch (System.Exception ex)
            {
                // deviceContext is declared inside the try block and so is not available here. The
                // message uses the tenantUuid parameter and the first incoming override's device
                // and user instead.
                logger.LogError(ex, "Failed to delete overrides, associated with resource: {@resourceUuids} with Count of Global Overrides : {globalOverrides}. " +
                    "Count of Input Overrides : {overrides} with tenantUuid: {tenantUuid} and deviceUuid: {deviceUuid} and userUuid: {userUuid}",
                    resourceUuidsToDelete,
                    globalOverrides.Select(g => new
                    {
                        g.ResourceUuid,
                        g.ActionType,
                        g.GlobalOverrideUuid
                    }),
                    overrides.Select(o => new
                    {
                        o.ResourceUuid,
                        o.ActionType,
                        o.Version,
                        o.ResourceIdentifier
                    }),
                    tenantUuid,
                    overrides.FirstOrDefault()?.DeviceUuid,
                    overrides.FirstOrDefault()?.UserUuid);
            }

            // Filtering runs whether or not the delete happened or succeeded, so the caller does
            // not see a cancelled resource. The result is lazy: with DELETE for resource A and
            // incoming overrides for A and B, enumerating it yields only B.
            return overrides.Where(o => !resourceUuidsToDelete.Contains(o.ResourceUuid));
        }
    }
}
