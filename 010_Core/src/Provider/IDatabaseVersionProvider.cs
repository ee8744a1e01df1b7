using System.Threading.Tasks;
using Core.Model;

namespace Core.Provider
{
    /// <summary>
    /// Read and write operations on product database schema version
    /// </summary>
    public interface IDatabaseVersionProvider
    {
        /// <summary>
        /// Save the database version
        /// </summary>
        /// <param name="databaseVersion">Instance of <see cref="DatabaseVersionModel"/></param>
        /// <returns>True if saved successfully</returns>
        Task<bool> SaveDatabaseVersionAsync(DatabaseVersionModel databaseVersion);

        /// <summary>
        /// Get database version
        /// </summary>
        /// <returns>Instance of <see cref="DatabaseVersionModel"/></returns>
        Task<DatabaseVersionModel> GetDatabaseVersionAsync();
    }
}
