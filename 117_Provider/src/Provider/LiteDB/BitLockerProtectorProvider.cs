/*
 * Stores, lists and deletes BitLocker protector records through the repository of a storage
 * context. Every method opens its own context from the injected IDbContext inside a using block
 * and awaits all repository work before the block disposes it, so no context is shared between
 * calls. Results of batch upserts and deletions are reduced to a bool from the count the
 * repository returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Model;
using Core.Provider;
using LiteDB;
using LiteDB.Async;
using Storage.Common;
using Storage.Contexts;
using Storage.Repositories;

namespace Provider.LiteDB
{
    public class BitLockerProtectorProvider : IBitLockerProtectorProvider
    {
        /// <summary>
        /// Factory for the per-call storage contexts; the provider holds no other state.
        /// </summary>
        private readonly IDbContext dbContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="BitLockerProtectorProvider"/> class.
        /// Constructor for unit testing
        /// </summary>
        public BitLockerProtectorProvider(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        public async Task<bool> SaveBitLockerProtectorAsync(BitLockerProtectorModel bitLockerProtectorModel)
        {
            Enforce.NotNull(bitLockerProtectorModel, nameof(bitLockerProtectorModel));

            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                // The bool from the repository's upsert is returned unchanged.
                var model = await storageContext.BitLockerRepository.UpsertAsync(bitLockerProtectorModel);

                return model;
            }
        }

        public async Task<bool> SaveBitLockerProtectorAsync(IList<BitLockerProtectorModel> bitLockerProtectorModels)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                var model = await storageContext.BitLockerRepository.UpsertManyAsync(bitLockerProtectorModels);

                // Any non-negative count maps to true, so an empty list that writes nothing still
                // returns true.
                return model >= 0 ? true : false;
            }
        }


        public async Task<List<BitLockerProtectorModel>> GetBitLockerProtectorModelAsync(BitlockerProtectorStatus status)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                // The enum name is built once, outside the predicate, and is matched against the
                // stored Status text without regard to case.
                var statusString = status.ToString();
                return (await storageContext.BitLockerRepository.GetManyAsync(pex => pex.Status.Equals(statusString, StringComparison.OrdinalIgnoreCase))).ToList();
            }
        }

        public async Task<List<BitLockerProtectorModel>> GetBitLockerProtectorModelAsync()
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {

                return (await storageContext.BitLockerRepository.GetAllAsync()).ToList();
            }
        }


        public async Task<bool> RemoveProtectorForIdAsync(string id)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                // Matching ignores case, so ids that differ only in letter case are all selected
                // and deleted together.
                var atd = await storageContext.BitLockerRepository.GetManyAsync(pex => pex.ProtectorId.Equals(id, StringComparison.OrdinalIgnoreCase));
                var result = await storageContext.BitLockerRepository.DeleteManyAsync(atd.ToList());

                return result >= 0 ? true : false;

            }
        }
        public async Task<bool> RemoveAllProtectorsAsync()
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                // Unlike the other removals, this uses > 0, so clearing an already empty
                // collection returns false.
                return await storageContext.BitLockerRepository.DeleteAllAsync() > 0 ? true : false;
            }
        }
    }
}
