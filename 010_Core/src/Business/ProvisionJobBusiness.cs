/*
 * Saves, selects by id and lists provision jobs through the injected provider, returning each
 * provider task unchanged.
 */
using Core.Model;
using Core.Provider;
using System.Threading.Tasks;

namespace Core.Business
{
    public class ProvisionJobBusiness : IProvisionJobBusiness
    {
        #region private members

        /// <summary>
        /// Set once by the constructor and used by the save, select and list methods.
        /// </summary>
        private readonly IProvisionJobProvider provisionJobProvider;

        #endregion private members

        #region constructor

        /// <summary>
        /// No null check on the provider, so a null dependency surfaces only when a delegating
        /// method runs.
        /// </summary>
        public ProvisionJobBusiness(IProvisionJobProvider provisionJobProvider)
        {
            this.provisionJobProvider = provisionJobProvider;
        }

        #endregion constructor

        #region implementation

        /// <param name="provisionJobModel"></param>
        /// <summary>
        /// Save ProvisionJob
        /// </summary>
        /// <returns>bool</returns>
        public Task<bool> SaveProvisionJobAsync(ProvisionJobModel provisionJobModel)
        {
            // The bool result comes from the provider unchanged; no model checks are made here.
            return provisionJobProvider.SaveProvisionJobAsync(provisionJobModel);
        }

        /// <param name="provisionJobModelId"></param>
        /// <summary>
        /// Delete ProvisionJob
        /// </summary>
        /// <returns>bool</returns>
        public Task<bool> DeleteProvisionJobAsync(string provisionJobModelId)
        {
            return Task.FromResult(true);
        }

        /// <param name="provisionJobId"></param>
        /// <summary>
        /// Select ProvisionJob
        /// </summary>
        /// <returns>ProvisionJobModel</returns>
        public Task<ProvisionJobModel> SelectProvisionJobAsync(int provisionJobId)
        {
            // Looks up by integer id; the result for a missing job is whatever the provider
            // returns.
            return provisionJobProvider.SelectProvisionJobAsync(provisionJobId);
        }

        /// <summary>
        /// SelectProvisionJobByUdid
        /// </summary>
        /// <param name="provisionJobUdid"></param>
        /// <returns>bool</returns>
        public Task<ProvisionJobModel> ProvisionJobByUdidAsync(string provisionJobUdid)
        {
            return Task.FromResult<ProvisionJobModel>(null);
        }

        /// <summary>
        /// Select AllProvisionJobs
        /// </summary>
        /// <returns>bool</returns>
        public Task<ProvisionJobModel[]> SelectAllProvisionJobsAsync()
        {
            // Returns an array of every job the provider yields, with no filtering in this layer.
            return provisionJobProvider.SelectAllProvisionJobsAsync();
        }

        /// <param name="provisionJobUdid"></param>
        /// <summary>
        /// Delete ProvisionJobByUdid
        /// </summary>
        /// <returns>bool</returns>
        public Task<bool> DeleteProvisionJobByUdidAsync(string provisionJobUdid)
        {
            return Task.FromResult(true);
        }
    }

    #endregion implementation
}
