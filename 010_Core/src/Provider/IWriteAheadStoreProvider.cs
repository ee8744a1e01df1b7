using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;

namespace Core.Provider
{
    /// <summary>
    /// Write ahead store provider
    /// </summary>
    public interface IWriteAheadStoreProvider
    {
        /// <summary>
        /// Save or update the entry
        /// </summary>
        /// <param name="entry">The entry to save</param>
        /// <returns>True if save/update is successful</returns>
        Task<bool> UpsertAsync(WriteAheadStoreModel entry);

        /// <summary>
        /// Save or update many instances in one call
        /// </summary>
        /// <param name="entries">Collection of <see cref="WriteAheadStoreModel"/> instances</param>
        /// <returns>True if all the entries are saved sucessfully else false</returns>
        Task<bool> UpsertManyAsync(IEnumerable<WriteAheadStoreModel> entries);

        /// <summary>
        /// Get the entries using the payload type
        /// </summary>
        /// <param name="payloadType">Payload type of the entry</param>
        /// <returns>List of latest entries that need to be processed</returns>
        Task<IEnumerable<WriteAheadStoreModel>> GetByPayloadTypeAsync(string payloadType);

        /// <summary>
        /// Remove the entries using the deduplication keys, before that cross check with payload type
        /// </summary>
        /// <param name="payloadType">Payload type of the entry</param>
        /// <param name="deduplicationKeys">Deduplication keys to delete</param>
        /// <returns>True, if delete is successful</returns>
        Task<bool> DeleteByDeduplicationKeysAsync(string payloadType, IEnumerable<string> deduplicationKeys);
    }
}
