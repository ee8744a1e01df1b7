/*
 * Keeps BitLocker records for removable drives, keyed by volume identifier. The single-record save
 * first looks up entries with the same volume identifier and deletes them, then upserts the new
 * record. A successful save therefore leaves the new record as the only one for that identifier,
 * compared without case. Each method opens its own storage context. The lookup and delete called
 * during a save open their own contexts while the save's context stays open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Model;
using Core.Provider;
using Storage.Common;
using Storage.Contexts;

namespace Provider.LiteDB
{
    public class BitLockerRemovableDriveProvider : IBitlockerRemovableDriveProvider
    {
        /// <summary>
        /// Supplies a new storage context for each call.
        /// </summary>
        private readonly IDbContext dbContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="BitLockerRemovableDriveProvider"/> class.
        /// Constructor for unit testing
        /// </summary>
        public BitLockerRemovableDriveProvider(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        public async Task<bool> SaveBitLockerRemovableDriveProtectorAsync(BitlockerRemovableDriveModel bitLockerProtectorModel)
        {
            Enforce.NotNull(bitLockerProtectorModel, nameof(bitLockerProtectorModel));
            // A volume identifier is required because the save replaces records by it.
            Enforce.NotNullOrEmpty(bitLockerProtectorModel.VolumeIdentifier, nameof(bitLockerProtectorModel.VolumeIdentifier));

            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                // Example: stored entries for "E1" and "e1" both match a new "E1" record, so both
                // are deleted before it is written.
                var existingEntry = await GetBitLockerRemovableDriveModelAsync(bitLockerProtectorModel.VolumeIdentifier);
                if (existingEntry != null && existingEntry.Count > 0)
                {
                    // Deletion must run before the upsert, or the new record would be among those
                    // removed.
                    await DeleteAllBitLockerRemovableDriveModelAsync(bitLockerProtectorModel.VolumeIdentifier);
                }

                var result = await storageContext.BitLockerRemovableDriveRepository.UpsertAsync(bitLockerProtectorModel);

                return result;
            }
        }

        public async Task<bool> SaveBitLockerRemovableDriveProtectorAsync(IList<BitlockerRemovableDriveModel> bitLockerProtectorModels)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                // The batch save skips the per-volume replacement, so each model is upserted as
                // given.
                var result = await storageContext.BitLockerRemovableDriveRepository.UpsertManyAsync(bitLockerProtectorModels);

                return result >= 0 ? true : false;
            }
        }


        public async Task<List<BitlockerRemovableDriveModel>> GetBitLockerRemovableDriveModelAsync(string volumeIdentifier)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                // Equality ignores case, so identifiers that differ only in letter case count as
                // the same volume.
                return (await storageContext.BitLockerRemovableDriveRepository.GetManyAsync(e => e.VolumeIdentifier.Equals(volumeIdentifier, StringComparison.OrdinalIgnoreCase))).ToList();
            }
        }

        public async Task<List<BitlockerRemovableDriveModel>> GetAllBitLockerRemovableDrivesAsync()
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                return (await storageContext.BitLockerRemovableDriveRepository.GetAllAsync()).ToList();
            }
        }

        public async Task<bool> DeleteAllBitLockerRemovableDriveModelAsync(string volumeIdentifier)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                var atd = await storageContext.BitLockerRemovableDriveRepository.GetManyAsync(e => e.VolumeIdentifier.Equals(volumeIdentifier, StringComparison.OrdinalIgnoreCase));
                var result = await storageContext.BitLockerRemovableDriveRepository.DeleteManyAsync(atd.ToList());

                // A count of zero still returns true, so deleting an unknown volume reports
                // success.
                return result >= 0 ? true : false;
            }
        }
    }
}
