using System;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.Migration;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.Migration
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public partial interface IOverridesMigrationApi : IOverridesMigrationApiAsync
    {

    }

    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IOverridesMigrationApiAsync : IApiAccessor
    {
        /// <remarks>
        /// Migrates overrides for a batch of devices
        /// </remarks>
        /// <param name="overrideMigrationRequestModel">The request body containing overrides for a batch of devices.</param>
        /// <param name="uemTenantUuid">Unique identifier of the tenant in the UEM realm database where operation is to be performed (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task MigrateOverridesAsync(OverrideMigrationRequestModel overrideMigrationRequestModel, Guid? uemTenantUuid = default(Guid?), System.Threading.CancellationToken cancellationToken = default(CancellationToken));

        /// <remarks>
        /// Migrates overrides for a batch of devices
        /// </remarks>
        /// <param name="overrideMigrationRequestModel">The request body containing overrides for a batch of devices.</param>
        /// <param name="uemTenantUuid">Unique identifier of the tenant in the UEM realm database where operation is to be performed (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (void)</returns>
        System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<Object>> MigrateOverridesWithHttpInfoAsync(OverrideMigrationRequestModel overrideMigrationRequestModel, Guid? uemTenantUuid = default(Guid?), System.Threading.CancellationToken cancellationToken = default(CancellationToken));
    }
}
