using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Repository
{
    public interface IOverrideV2Repository
    {
        Task<IList<OverridesV2Entity>> LoadAllByHashesAsync(IEnumerable<string> overrideHashes, CancellationToken cancellationToken);
        /// <summary>
        /// To retrieve the desired override entities matched with device, user, tenant, override hash, and last updated on in the incoming request.
        /// </summary>
        /// <param name="queryFilterAttributes">queryFilterAttributes</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns>A List of Overrides matched.</returns>
        Task<IList<OverridesV2Entity>> LoadAllAsync(IEnumerable<OverrideV2HashQueryFilterAttributeModel> queryFilterAttributes, CancellationToken cancellationToken);

        /// <summary>
        /// method to load the override v2s based on the given input
        /// </summary>
        /// <param name="blockingOverrideV2QueryFilterAttributes">queryFilterAttributes</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns>Returns the filtered blocking Override V2 based on the query filter attrubute model</returns>
        Task<IList<OverridesV2Entity>> LoadAllAsync(IEnumerable<OverrideV2QueryFilterAttributeModel> blockingOverrideV2QueryFilterAttributes, CancellationToken cancellationToken);

        /// <summary>
        /// To delete overrides data by overrideUuids.
        /// </summary>
        /// <param name="overrideUuids">List of unique identifiers of overrides needs to be deleted.</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation.</param>
        /// <returns>True/False (true for success operation otherwise false).</returns>
        Task<bool> DeleteByOverrideUuidsAsync(IEnumerable<System.Guid> overrideUuids, CancellationToken cancellationToken);

        /// <summary>
        /// save the onverride into the database
        /// </summary>
        /// <param name="overrideV2Entities">the override list that is being passed</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns>returns operation status</returns>
        Task<bool> SaveAsync(IEnumerable<OverridesV2Entity> overrideV2Entities, CancellationToken cancellationToken);
    }
}
