using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace LanvaRen.UEM.DesiredStateManagement.Repository
{
    public interface IResourceDriftDetailsRepository
    {
        /// <summary>
        /// To Save or update resource drift details
        /// </summary>
        /// <param name="stoppingToken">For cancelling the asynchronous operation</param>
        Task<bool> UpsertResourceDriftDetailsAsync(IEnumerable<ResourceDriftDetailsEntity> resourceDriftDetails, CancellationToken stoppingToken);

        /// <summary>
        /// To fetch resource drift details based on criterian
        /// </summary>
        /// <param name="stoppingToken">For cancelling the asynchronous operation</param>
        Task<List<ResourceDriftDetailsEntity>> GetResourceDriftDetailsAsync(
            int batchSize, bool isDriftCalculated, bool isFailed,
            CancellationToken stoppingToken);

        /// <summary>
        /// To Delete resource drift details
        /// </summary>
        /// <param name="stoppingToken">For cancelling the asynchronous operation</param>
        Task<bool> DeleteResourceDriftDetailsAsync(IEnumerable<ResourceDriftDetailsEntity> resourceDriftDetails, CancellationToken stoppingToken);

        /// <summary>
        /// to fetch total records based on the criterian
        /// </summary>
        /// <param name="stoppingToken">For cancelling the asynchronous operation</param>
        Task<int> GetTotalRecordsCountAsync(bool? isDriftCalculated = null, bool? isFailed = null,
            CancellationToken stoppingToken = new CancellationToken());

        /// <summary>
        /// Gets all distinct TenantUuids from the resource drift details table.
        /// </summary>
        /// <param name="cancellationToken">For cancelling the asynchronous operation.</param>
        /// <returns>List of distinct TenantUuids.</returns>
        Task<List<System.Guid>> GetDistinctTenantUuidsAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Purges all resource drift details for the specified tenant UUIDs.
        /// </summary>
        /// <param name="tenantUuids">The tenant UUIDs to purge records for.</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation.</param>
        /// <returns>The number of records deleted.</returns>
        Task<int> PurgeResourceDriftDetailsByTenantsAsync(IEnumerable<System.Guid> tenantUuids, CancellationToken cancellationToken);
    }
}
