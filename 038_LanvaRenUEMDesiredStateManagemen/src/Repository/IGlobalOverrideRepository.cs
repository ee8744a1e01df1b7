using LanvaRen.UEM.DesiredStateManagement.Entity.GlobalOverride;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Repository
{
    public interface IGlobalOverrideRepository
    {
        /// <summary>
        /// Method to add/update a single global override record.
        /// </summary>
        /// <param name="globalOverride">Global override</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns>True/False</returns>
        Task<bool> CreateGlobalOverrideAsync(GlobalOverrideEntity globalOverride, CancellationToken cancellationToken);

        /// <summary>
        /// Method to delete global override.
        /// </summary>
        /// <param name="resourceUuid">Resource uuid</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns>No of records (global overrides) deleted</returns>
        Task<int> DeleteAsync(Guid resourceUuid, CancellationToken cancellationToken);

        /// <summary>
        /// Method to delete global override.
        /// </summary>
        /// <param name="entities">Global overrides.</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns>The number of records deleted.</returns>
        Task<int> DeleteAsync(IEnumerable<GlobalOverrideEntity> entities, CancellationToken cancellationToken);

        /// <summary>
        /// Gets the global overrides based on device type.
        /// </summary>
        /// <param name="deviceType">Device Type.</param>
        /// <param name="tenantUuid">Device's tenant uuid.</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation.</param>
        Task<List<GlobalOverrideEntity>> LoadByDeviceTypeAsync(DeviceType deviceType, Guid tenantUuid, CancellationToken cancellationToken);

        Task<List<GlobalOverrideEntity>> LoadAllGlobalOverridesAsync(TimeSpan retentionPeriodInDays, CancellationToken cancellationToken);
    }
}
