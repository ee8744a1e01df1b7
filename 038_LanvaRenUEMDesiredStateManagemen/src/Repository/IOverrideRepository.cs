using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace LanvaRen.UEM.DesiredStateManagement.Repository
{
    public interface IOverrideRepository
    {
        /// <summary>
        /// To Save Overrides
        /// </summary>
        /// <param name="entities">Collection of overrides which will be saved to Override table</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns>true/false</returns>
        Task<bool> SaveAsync(IEnumerable<Override> entities, CancellationToken cancellationToken);

        /// <summary>
        /// To retrieve the desired override entities for a given predicate query.
        /// </summary>
        /// <param name="query">For filtering.</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns>List of Overrides</returns>
        Task<List<Override>> LoadAllAsync(Expression<Func<Override, bool>> query, CancellationToken cancellationToken);

        /// <summary>
        /// To retrieve the desired override entities for the list of device uuids in the incoming request.
        /// </summary>
        /// <param name="userDeviceUuids">list of device uuids.</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns>A list of override entitites</returns>
        Task<List<Override>> LoadAllAsync(IEnumerable<QueryFilterAttributeModel> userDeviceUuids, CancellationToken cancellationToken);

        /// <summary>
        /// To retrieve the desired override entities for the list of device uuids and Target Version in the incoming request.
        /// </summary>
        /// <param name="overrideFilterAttributeModels">list of device uuids and Target Version.</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns>A list of override entitites</returns>
        Task<List<Override>> LoadAllAsync(IEnumerable<QueryFilterWithResourceVersionTargetAttributeModel> overrideFilterAttributeModels, CancellationToken cancellationToken);

        /// <summary>
        /// To retrieve the desired override entities for the given set of parameters in the incoming request.
        /// </summary>
        /// <param name="userDeviceResourceUuids">list of device uuid and resource uuids.</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns>A list of override entitites</returns>
        Task<List<Override>> LoadAllAsync(IEnumerable<QueryFilterWithResourceAttributeModel> userDeviceResourceUuids, CancellationToken cancellationToken);

        /// <summary>
        /// To retrieve the desired override entities for the given set of parameters in the incoming request.
        /// </summary>
        /// <param name="userDeviceUuidsAndSource">list of device uuids, user uuids, tenant uuids and source.</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation.</param>
        /// <returns>A list of override entities</returns>
        Task<List<Override>> LoadAllAsync(IEnumerable<QueryFilterWithSourceAttributeModel> userDeviceUuidsAndSource, CancellationToken cancellationToken);

        /// <summary>
        /// To retrieve the desired overrides for the given tenant uuid and source from the override table.
        /// </summary>
        /// <param name="tenantUuid"> Filter search by tenantUuid</param>
        /// <param name="source">Filter search by overrides source</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation.</param>
        /// <returns>A list of override entities</returns>
        Task<List<Override>> LoadAllByTenantAndSourceAsync(Guid tenantUuid, string source, CancellationToken cancellationToken);

        /// <summary>
        /// To retrieve the desired override entities for list of device UUIDs.
        /// </summary>
        /// <param name="deviceUuids">list of device uuids from the incoming request.</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation.</param>
        /// <returns>A list of override(s)</returns>
        Task<List<Override>> LoadAllOverrideAsync(IEnumerable<Guid> deviceUuids, CancellationToken cancellationToken);

        Task<List<Override>> LoadAllOverrideAsync(QueryFilterAttributeModel filterAttributes, CancellationToken cancellationToken);

        /// <summary>
        /// To update the desired override entities 
        /// </summary>
        /// <param name="entities">A list of desired overrides</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns> True/False</returns>
        Task<bool> UpdateAsync(IEnumerable<Override> entities, CancellationToken cancellationToken);

        /// <summary>
        /// To update the Status of desired override entities
        /// </summary>
        /// <param name="entities">A list of desired overrides</param>
        /// <param name="newStatus"> Status to which the given overrides status will be updated to</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns> True/False</returns>
        Task<bool> UpdateStatusAsync(IEnumerable<Override> entities, OverrideStatus newStatus, CancellationToken cancellationToken);

        /// <summary>
        /// To delete the entries from Override table based on the query.
        /// </summary>
        /// <param name="query">Expression query</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns>True/False</returns>
        Task<bool> DeleteAsync(Expression<Func<Override, bool>> query, CancellationToken cancellationToken);

        /// <summary>
        /// To delete the entries from Override table
        /// </summary>
        /// <param name="entities">A list of overrides</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns>True/False</returns>
        Task<bool> DeleteAsync(IEnumerable<Override> entities, CancellationToken cancellationToken);

        /// <summary>
        /// delete the overrides for the given resource uuids that belong to the given filter attributes.
        /// </summary>
        /// <param name="deviceContext">Device context to filter the overrides.</param>
        /// <param name="resourceUuids">Resource uuids</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns>True/False</returns>
        Task<bool> DeleteAsync(QueryFilterAttributeModel deviceContext, IEnumerable<Guid> resourceUuids, CancellationToken cancellationToken);

        Task<List<Override>> DeleteAsync(IEnumerable<QueryFilterWithResourceAttributeModel> userDeviceResourceUuids, CancellationToken cancellationToken);

        Task<List<Override>> FilterAndLoadAllOverrideAsync(QueryFilterAttributeModel filterAttributes, DateTime enrollmentDate, CancellationToken cancellationToken);

        Task UpdateCompliantRuleOverridesAsync(IEnumerable<Override> entities, CancellationToken cancellationToken);

        Task<IEnumerable<Override>> LoadAllByQueryFiltersAsync(Guid userUuid, Guid deviceUuid, Guid tenantUuid, IReadOnlyDictionary<string, IReadOnlyCollection<string>> filters, CancellationToken cancellationToken);
    }

    public interface IOverrideRepositoryPostgres : IOverrideRepository
    {
        /// <summary>
        /// <remarks>Overrides with status in failed or processed are being retrieved with right now timestamps.</remarks>
        /// <remarks>Overrides with other status are being retrieved with updated timestamps.</remarks>
        /// To  retrieve list of overrides oldest to retention day.
        /// </summary>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns>List of desired entities.</returns>        
        Task<List<Override>> LoadAllByStatusesTypesAndRetentionPeriodAsync(IEnumerable<OverrideStatus> statuses, IEnumerable<Entity.Overrides.OverrideType> types, int overridesRetentionPeriodInDays, int batchSize, CancellationToken cancellationToken);
    }
}
