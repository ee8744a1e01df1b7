/*
 * Stores, queries and deletes recovery key rotation records, each of which carries a new and a
 * used protector id. Every method opens a fresh storage context from the injected IDbContext and
 * disposes it once its repository call completes. Status queries funnel through the list overload,
 * so single and multiple status lookups share one predicate. Lookups by new or used protector id
 * expect at most one match. Removal selects records by new protector id and then deletes them as a
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Model;
using Core.Provider;
using Storage.Common;
using Storage.Contexts;
using Storage.Repositories;

namespace Provider.LiteDB
{
    public class BitLockerRecoveryKeyRotationProvider : IBitLockerRecoveryKeyRotationProvider
    {
        /// <summary>
        /// Source of the per-call storage contexts; no other state is held between calls.
        /// </summary>
        private readonly IDbContext dbContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="BitLockerRecoveryKeyRotationProvider"/> class.
        /// Constructor for unit testing
        /// </summary>
        public BitLockerRecoveryKeyRotationProvider(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        public async Task<bool> SaveBitLockerRecoveryKeyRotationAsync(BitLockerRecoveryKeyRotationModel bitLockerRecoveryKeyRotationModel)
        {
            Enforce.NotNull(bitLockerRecoveryKeyRotationModel, nameof(bitLockerRecoveryKeyRotationModel));

            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                // The bool from the repository's upsert is passed straight through.
                return await storageContext.BitLockerRecoveryKeyRotationRepository.UpsertAsync(bitLockerRecoveryKeyRotationModel);
            }
        }

        public async Task<bool> SaveBitLockerRecoveryKeyRotationsAsync(IList<BitLockerRecoveryKeyRotationModel> bitLockerRecoveryKeyRotationModels)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                var result = await storageContext.BitLockerRecoveryKeyRotationRepository.UpsertManyAsync(bitLockerRecoveryKeyRotationModels);

                // Non-negative counts, zero included, report success.
                return result >= 0 ? true : false;
            }
        }

        public Task<ICollection<BitLockerRecoveryKeyRotationModel>> GetBitLockerRecoveryKeyRotationModelAsync(BitLockerRecoveryKeyRotationStatus status)
        {
            // Wrapping the single status in a one-element list reuses the list overload's query.
            return GetBitLockerRecoveryKeyRotationModelAsync(new List<BitLockerRecoveryKeyRotationStatus>() { status });
        }

        public async Task<ICollection<BitLockerRecoveryKeyRotationModel>> GetBitLockerRecoveryKeyRotationModelAsync(List<BitLockerRecoveryKeyRotationStatus> statuses)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                // Matches records whose EscrowStatus is any of the listed values; with an empty
                // list the predicate is false for every record.
                return (await storageContext.BitLockerRecoveryKeyRotationRepository.GetManyAsync(pex => statuses.Contains(pex.EscrowStatus))).ToList();
            }
        }

        public async Task<ICollection<BitLockerRecoveryKeyRotationModel>> GetAllBitLockerRecoveryKeyRotationModelAsync()
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                return (await storageContext.BitLockerRecoveryKeyRotationRepository.GetAllAsync()).ToList();
            }
        }

        public async Task<BitLockerRecoveryKeyRotationModel> GetBitLockerRecoveryKeyRotationModelForIdAsync(string newProtectorId)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                // SingleOrDefault yields null when no record has this new protector id (case
                // ignored) and throws InvalidOperationException if two or more do.
                return (await storageContext.BitLockerRecoveryKeyRotationRepository.GetManyAsync(pex => pex.NewProtectorId.Equals(newProtectorId, StringComparison.OrdinalIgnoreCase))).SingleOrDefault();
            }
        }

        public async Task<BitLockerRecoveryKeyRotationModel> GetBitLockerRecoveryKeyRotationModelForUsedIdAsync(string usedProtectorId)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                // Same single-match rule as the lookup by new id, but keyed on the used protector
                // id.
                return (await storageContext.BitLockerRecoveryKeyRotationRepository.GetManyAsync(pex => pex.UsedProtectorId.Equals(usedProtectorId.ToString(), StringComparison.OrdinalIgnoreCase))).SingleOrDefault();
            }
        }

        public async Task<bool> RemoveRecoveryKeyRotationForIdAsync(string id)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                // Removal keys on NewProtectorId, the same field as the lookup by id, not on
                // UsedProtectorId.
                var atd = await storageContext.BitLockerRecoveryKeyRotationRepository.GetManyAsync(pex => pex.NewProtectorId.Equals(id, StringComparison.OrdinalIgnoreCase));
                var result = await storageContext.BitLockerRecoveryKeyRotationRepository.DeleteManyAsync(atd.ToList());

                // Here a count of zero returns false, unlike the non-negative check used after
                // batch upserts.
                return result > 0 ? true : false;
            }
        }

        public async Task<bool> RemoveAllRecoveryKeyRotationsAsync()
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                // Returns true only when at least one record was deleted.
                return await storageContext.BitLockerRecoveryKeyRotationRepository.DeleteAllAsync() > 0 ? true : false;
            }
        }
    }
}
