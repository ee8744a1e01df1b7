/*
 * Supplies an overrides-V2 source that never returns any overrides, for callers that need an
 * IOverridesV2Service with nothing to apply.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Overrides
{
    public class NoopOverridesV2Service : IOverridesV2Service
    {
        public static readonly IOverridesV2Service Instance = new NoopOverridesV2Service();

        private NoopOverridesV2Service()
        {
        }

        public Task<IList<OverridesV2Model>> FetchOverridesV2Async(ResourcesResponse resourcesResponse, IList<OverrideV2HashQueryFilterAttributeModel> blockQueryFilter, CancellationToken cancellationToken)
        {
            // Every call gives an already completed task holding a new empty list, whatever the
            // arguments or cancellation state.
            return Task.FromResult((IList<OverridesV2Model>)new List<OverridesV2Model>());
        }
    }
}
