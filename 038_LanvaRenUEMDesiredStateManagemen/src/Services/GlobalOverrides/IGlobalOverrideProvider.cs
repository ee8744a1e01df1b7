using LanvaRen.UEM.DesiredStateManagement.Entity.GlobalOverride;

namespace LanvaRen.UEM.DesiredStateManagement.Services.GlobalOverrides
{
    public interface IGlobalOverrideProvider
    {
        /// <summary>
        /// Get global overrides for a given tenant
        /// </summary>
        /// <param name="deviceTypeStr">string of device type</param>
        /// <param name="tenantUuid">tenant UUID</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>List of global overrides</returns>
        Task<List<GlobalOverrideEntity>> GetGlobalOverridesAsync(
            string deviceTypeStr,
            Guid tenantUuid,
            CancellationToken cancellationToken);
    }
}
