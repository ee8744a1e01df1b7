using System.Collections.Generic;
using System.Threading.Tasks;

namespace Intel.Ccs.Client.Storage
{
    /// <summary>
    /// Provides interface for a storage repository.
    /// </summary>
    internal interface IStorageRepository
    {
        /// <summary>
        /// Gets the file names of all items in the repository.
        /// </summary>
        /// <returns>The collection with file names.</returns>
        IEnumerable<string> GetAll();

        /// <summary>
        /// Gets the content of the item with the specified ID.
        /// </summary>
        /// <param name="id">The string identifier.</param>
        /// <returns>The content.</returns>
        Task<string> GetAsync(string id);

        /// <summary>
        /// Creates the item with the specified ID.
        /// </summary>
        /// <param name="id">The string identifier.</param>
        /// <param name="content">The content.</param>
        /// <returns>The task.</returns>
        Task CreateAsync(string id, string content);

        /// <summary>
        /// Deletes the item with the specified ID.
        /// </summary>
        /// <param name="id">The string identifier.</param>
        void Delete(string id);

        /// <summary>
        /// Determines whether the item exists in the repository.
        /// </summary>
        /// <param name="id">The string identifier.</param>
        /// <returns>True if resource exists.</returns>
        bool Exists(string id);
    }
}
