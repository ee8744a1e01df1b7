/*
 * Keeps at most one stored database version record through the async storage context. Saving first
 * deletes the first stored record, if there is one, and then upserts the given model. Reading
 * returns the first stored record, or null when none is stored. Each call opens its own storage
 * context and disposes it before returning.
 */
using System.Linq;
using System.Threading.Tasks;
using Core.Model;
using Core.Provider;
using Storage.Contexts;

namespace Provider.LiteDB
{
    public class DatabaseVersionProvider : IDatabaseVersionProvider
    {
        private readonly IDbContext dbContext;

        public DatabaseVersionProvider(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        public async Task<bool> SaveDatabaseVersionAsync(DatabaseVersionModel databaseVersion)
        {
            using (ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext())
            {
                DatabaseVersionModel version = (await storageContext.DatabaseVersionRepository.GetAllAsync()).FirstOrDefault();
                if(version != null)
                {
                    await storageContext.DatabaseVersionRepository.DeleteAsync(version);
                }
                // The result is whatever the repository's upsert reports. The delete above has no
                // result of its own.
                return await storageContext.DatabaseVersionRepository.UpsertAsync(databaseVersion);
            }
        }
        public async Task<DatabaseVersionModel> GetDatabaseVersionAsync()
        {
            using (ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext())
            {
                return (await storageContext.DatabaseVersionRepository.GetAllAsync()).FirstOrDefault();
            }
        }
    }
}
