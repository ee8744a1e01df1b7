using LanvaRen.UEM.DesiredStateManagement.Entity.GlobalOverride;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;

namespace LanvaRen.UEM.DesiredStateManagement.Services.GlobalOverrides
{
    public interface IGlobalOverrideProcessor
    {
        /// <summary>
        /// Apply global overrides to the provided tenant-wide overrides
        /// </summary>
        /// <param name="tenantUuid">Tenant UUID</param>
        /// <param name="globalOverrides">Global overrides for the tenant</param>
        /// <param name="overrides">List of overrides (device or user-level)</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>An enumerable of overwritten overrides</returns>
        Task<IEnumerable<OverrideModel>> ProcessGlobalOverridesAsync(
            Guid tenantUuid,
            List<GlobalOverrideEntity> globalOverrides,
            IEnumerable<OverrideModel> overrides,
            CancellationToken cancellationToken);
    }
}
