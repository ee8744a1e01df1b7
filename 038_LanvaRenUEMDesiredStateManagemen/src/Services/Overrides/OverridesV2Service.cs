/*
 * Fetches V2 block overrides by handing a list of hash query filters to IOverrideProvider, and
 * returns early when there are none.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Overrides
{
    /// <summary>
    /// Service to process V2 overrides processing pipeline
    /// </summary>
    public class OverridesV2Service : IOverridesV2Service
    {
        private readonly IOverrideProvider overrideProvider;
        private readonly ILogger<OverridesV2Service> logger;

        public OverridesV2Service(IOverrideProvider overrideProvider, ILogger<OverridesV2Service> logger)
        {
            this.overrideProvider = overrideProvider;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public async Task<IList<OverridesV2Model>> FetchOverridesV2Async(ResourcesResponse resourcesResponse, IList<OverrideV2HashQueryFilterAttributeModel> blockQueryFilter, CancellationToken cancellationToken)
        {
            // A null or empty filter list returns a new empty list without calling the provider,
            // so callers get a non-null result in that case.
            if (blockQueryFilter == null || !blockQueryFilter.Any())
            {
                logger.LogDebug("Returning no block overrides. {@context}", new { blockQueryFilter });
                return new List<OverridesV2Model>();
            }

            // The provider's result is returned unchanged, with the cancellation token passed
            // through. Exceptions from the provider are not caught here and reach the caller.
            return await overrideProvider.FetchOverridesV2Async(blockQueryFilter, cancellationToken).ConfigureAwait(false);
        }
    }
}
