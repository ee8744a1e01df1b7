using System;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Core.Model;
using Core.Provider;
using Storage.Common;
using Storage.Contexts;

namespace Provider.LiteDB
{
    /// <summary>
    /// This class provides access to the LiteDB repository
    /// </summary>
    public class ProvisionJobProvider : IProvisionJobProvider
    {
        /// <summary>
        /// The underlying DB context for storage interactions
        /// </summary>
        private readonly IDbContext dbContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProvisionJobProvider"/> class
        /// </summary>
        /// <param name="dbContext">The <see cref="IDbContext"/> instance</param>
        public ProvisionJobProvider(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        /// <summary>
        /// Saves Provision Job
        /// </summary>
        /// <param name="provisionJobModel">The ProvisionJobModel instance</param>
        /// <returns>true for success and false for failure</returns>
        public async Task<bool> SaveProvisionJobAsync(ProvisionJobModel provisionJobModel)
        {
            _ = Enforce.NotNull(provisionJobModel, nameof(provisionJobModel));
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                return await storageContext.ProvisionJobRepository.UpsertAsync(provisionJobModel);
            }
        }

        /// <summary>
        /// Saves list of Provision Jobs
        /// </summary>
        /// <param name="provisionJobModels">The list of ProvisionJobModel instance</param>
        /// <returns>true for success and false for failure</returns>
        public async Task<bool> SaveProvisionJobAsync(IList<ProvisionJobModel> provisionJobModels)
        {
            _ = Enforce.NotNull(provisionJobModels, nameof(provisionJobModels));
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                return await storageContext.ProvisionJobRepository.UpsertManyAsync(provisionJobModels) >= 0;
            }
        }

        /// <summary>
        /// Selects the provision job
        /// </summary>
        /// <param name="provisionJobId">The provision job Id</param>
        /// <returns>The instance of ProvisionJobModel</returns>
        public async Task<ProvisionJobModel> SelectProvisionJobAsync(int provisionJobId)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                var models = await storageContext.ProvisionJobRepository.GetManyAsync(pex => pex.PolicyJobId == provisionJobId);
                return models.SingleOrDefault();
            }
        }

        /// <summary>
        /// Selects all provision jobs
        /// </summary>
        /// <returns>An array of ProvisionJobModel</returns>
        public async Task<ProvisionJobModel[]> SelectAllProvisionJobsAsync()
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                var provisionJobs = await storageContext.ProvisionJobRepository.GetAllAsync();
                var provisionJobModels = new List<ProvisionJobModel>();
                foreach (var provisionJob in provisionJobs)
                {
                    // embed files and actions
                    var filesAndActions = await storageContext.FilesAndActionRepository.GetManyAsync(pex => pex.ProvisionJobId == provisionJob.PolicyJobId);
                    provisionJob.Products = new ArrayList(filesAndActions.ToArray());
                    provisionJobModels.Add(provisionJob);
                }
                return provisionJobModels.ToArray();
            }
        }
    }
}
