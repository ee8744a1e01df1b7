namespace Provider.LiteDB
{
    using Core.Model;
    using Core.Provider;
    using Storage.Common;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class AppDependencyProvider : IAppDependencyProvider
    {
        private readonly IDbContext dbContext;

        public AppDependencyProvider(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        /// <summary>
        /// Adds the dependency between the App and it's Dependent components
        /// Throws Exception if it fails
        /// </summary>
        /// <param name="appDependencies">data</param>
        /// <returns>True if save is successful</returns>
        public async Task<bool> AddAppDependenciesAsync(List<AppDependencyModel> appDependencies)
        {
            Enforce.NotNull(appDependencies, nameof(appDependencies));

            using var storageContext = this.dbContext.GetAsyncStorageContext();
            var existingDependencies = (await storageContext.AppDependencyRepository.GetAllAsync()).ToList();

            // Narrow down dependency that already exists based on their appId and DependencyAppId
            var insertion = appDependencies.Where(x => !existingDependencies.Any(y => y.ApplicationId == x.ApplicationId && y.DependencyId == x.DependencyId))
                .Select(x => new AppDependencyModel() { ApplicationId = x.ApplicationId, DependencyId = x.DependencyId });

            if (!insertion.Any())
            {
                return true;
            }

            var updateCount = await storageContext.AppDependencyRepository.UpsertManyAsync(insertion);
            return updateCount >= 0;
        }

        /// <summary>
        /// Delete the dependency between the App and it's Dependent components from DB
        /// Throws Exception if it fails.
        /// </summary>
        /// <param name="applicationIds"></param>
        /// <returns>True if entries are deleted</returns>
        public async Task<bool> DeleteAppDependenciesAsync(List<string> applicationIds)
        {
            using var storageContext = this.dbContext.GetAsyncStorageContext();
            IEnumerable<AppDependencyModel> appDependencies = await storageContext.AppDependencyRepository.GetManyAsync(x => applicationIds.Contains(x.ApplicationId));

            int deletionCount = await storageContext.AppDependencyRepository.DeleteManyAsync(appDependencies.ToList());
            return deletionCount >= 0;
        }

        /// <summary>
        /// Get all the entries of app dependency in DB.
        /// </summary>
        /// <returns>List of app Dependency</returns>
        public async Task<List<AppDependencyModel>> GetAllDependenciesAsync()
        {
            using var storageContext = this.dbContext.GetAsyncStorageContext();
            return (await storageContext.AppDependencyRepository.GetAllAsync()).ToList();
        }
    }
}
