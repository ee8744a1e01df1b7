namespace Provider.LiteDB
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Core.Model;
    using Core.Provider;
    using Storage.Common;
    using Storage.Repositories;

    /// <summary>
    /// <see cref="IBaselineConcurrencyStatusProvider"/> implementation for LiteDb
    /// </summary>
    public class BaselineConcurrencyStatusProvider : IBaselineConcurrencyStatusProvider
    {
        private readonly IDbContext dbContext;

        public BaselineConcurrencyStatusProvider(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        /// <summary>
        /// Gets all concurrency statuses currently stored in the database
        /// </summary>
        /// <returns>List of all concurrency statuses currently stored in the database</returns>
        public async Task<IList<BaselineConcurrencyStatusModel>> GetBaselineConcurrencyStatusesAsync()
        {
            using var storageContext = this.dbContext.GetAsyncStorageContext();
            var concurrencyStatusRepository = (IGenericRepositoryAsync<BaselineConcurrencyStatusModel>)storageContext.BaselineConcurrencyRepository;

            return (await concurrencyStatusRepository.GetAllAsync()).ToList();
        }

        /// <summary>
        /// Saves a concurrency status to the database
        /// </summary>
        /// <param name="baselineConcurrencyStatus">Concurrency status to be saved to the database</param>
        /// <returns>Boolean <see cref="true"/> if saving to the database was successful, <see cref="false"/> if the operation failed</returns>
        public async Task<bool> SaveBaselineConcurrencyStatusAsync(BaselineConcurrencyStatusModel baselineConcurrencyStatus)
        {
            Enforce.NotNull(baselineConcurrencyStatus, nameof(baselineConcurrencyStatus));

            using var storageContext = this.dbContext.GetAsyncStorageContext();
            var concurrencyStatusAsyncRepository = (IGenericRepositoryAsync<BaselineConcurrencyStatusModel>)storageContext.BaselineConcurrencyRepository;
            var concurrencyStatusEntry = (await concurrencyStatusAsyncRepository.GetManyAsync(e => e.Id.Equals(baselineConcurrencyStatus.Id))).SingleOrDefault();

            if (concurrencyStatusEntry == null)
            {
                concurrencyStatusEntry = baselineConcurrencyStatus;
            }
            else
            {
                concurrencyStatusEntry.ProcessName = baselineConcurrencyStatus.ProcessName;
                concurrencyStatusEntry.Status = baselineConcurrencyStatus.Status;
                concurrencyStatusEntry.ProcessType = baselineConcurrencyStatus.ProcessType;
                concurrencyStatusEntry.UpdatedDate = baselineConcurrencyStatus.UpdatedDate;
            }

            return await concurrencyStatusAsyncRepository.UpsertAsync(concurrencyStatusEntry);
        }

        /// <summary>
        /// Saves multiple baselineConcurrencyStatuses to the database
        /// </summary>
        /// <param name="models">List of baseline concurrency statuses to be saved to the database</param>
        /// <returns>Boolean <see cref="true"/> if saving to the database was successful, <see cref="false"/> if the operation failed</returns>
        public async Task<bool> SaveBaselineConcurrencyStatusAsync(IList<BaselineConcurrencyStatusModel> models)
        {
            using var storageContext = this.dbContext.GetAsyncStorageContext();
            var concurrencyStatusAsyncRepository = (IGenericRepositoryAsync<BaselineConcurrencyStatusModel>)storageContext.BaselineConcurrencyRepository;
            var result = await concurrencyStatusAsyncRepository.UpsertManyAsync(models);
            
            return result >= 0;
        }
    }
}
