/*
 * Implements the override provider as a no-op: create and delete report success without doing
 * anything, and both fetch overloads return a new empty list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Overrides
{
    [ExcludeFromCodeCoverage]
    public class EmptyOverrideProvider : IOverrideProvider
    {
        public Task<bool> CreateOverridesV2Async(IEnumerable<OverridesV2Model> overrideV2Models, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }

        public Task<bool> DeleteOverridesV2Async(IEnumerable<Guid> overrideUuids, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }

        public Task<IList<OverridesV2Model>> FetchOverridesV2Async(IEnumerable<OverrideV2HashQueryFilterAttributeModel> overrideV2QueryFilterAttributes, CancellationToken cancellationToken)
        {
            return Task.FromResult<IList<OverridesV2Model>>(new List<OverridesV2Model>());
        }

        /// <summary>
        /// This overload takes the blocking filter list and returns List rather than IList, yet it
        /// also returns an empty result whatever the filters are.
        /// </summary>
        public Task<List<OverridesV2Model>> FetchOverridesV2Async(IList<OverrideV2QueryFilterAttributeModel> blockingOverrideV2QueryFilterAttributes, CancellationToken cancellationToken)
        {
            return Task.FromResult<List<OverridesV2Model>>(new List<OverridesV2Model>());
        }
    }
}
