/*
 * Loads global overrides for a device type and tenant, unless configuration marks the host as
 * running in incremental hosting mode. The repository is wrapped in Lazy, so it is resolved only
 * when a load actually happens.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity.GlobalOverride;
using LanvaRen.UEM.DesiredStateManagement.Repository;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.GlobalOverrides
{
    /// <summary>
    /// Implementation for fetching global overrides
    /// </summary>
    public class GlobalOverrideProvider : IGlobalOverrideProvider
    {
        /// <summary>
        /// Configuration key read by IsIncrementalHostingEnvironment, whose value is parsed as a
        /// boolean.
        /// </summary>
        public const string IncrementalHostingMode = "FeatureConfiguration:IncrementalHostingMode";
		
        private readonly Lazy<IGlobalOverrideRepository> globalOverrideRepository;
        private readonly IConfiguration configuration;

        /// <summary>
        /// Constructor
        /// </summary>
        public GlobalOverrideProvider(
            Lazy<IGlobalOverrideRepository> globalOverrideRepository,
            IConfiguration configuration)
        {
            this.globalOverrideRepository = globalOverrideRepository;
            this.configuration = configuration;
        }

        /// <inheritdoc/>
        public async Task<List<GlobalOverrideEntity>> GetGlobalOverridesAsync(string deviceTypeStr, Guid tenantUuid, CancellationToken cancellationToken)
        {
            var globalOverrideEntities = new List<GlobalOverrideEntity>();
            // Enum.TryParse is case-sensitive here and also accepts numeric strings. An unparsable
            // device type yields an empty list instead of an error.
            if (!IsIncrementalHostingEnvironment()
                && Enum.TryParse<DeviceType>(deviceTypeStr, out var deviceType))
            {
                globalOverrideEntities.AddRange(await globalOverrideRepository.Value.LoadByDeviceTypeAsync(deviceType, tenantUuid, cancellationToken).ConfigureAwait(false));
            }

            return globalOverrideEntities;
        }

        /// <inheritdoc/> 
        public bool IsIncrementalHostingEnvironment()
        {
            // A missing or non-boolean value counts as false, and "true" in any letter case
            // enables the mode.
            return bool.TryParse(configuration[IncrementalHostingMode], out var result) && result;
        }
    }
}
