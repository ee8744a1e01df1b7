/*
 * Keeps BitLocker recovery key rotation records in LiteDB through the generic async repository.
 * Its bulk delete removes every stored record that the given collection contains and returns how
 * many went.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;
using LiteDB.Async;
using Storage.LiteDB.Repositories;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.BitLocker
{
    public class BitLockerRecoveryKeyRotationRepository
        : GenericRepositoryAsync<BitLockerRecoveryKeyRotationModel>, IBitLockerRecoveryKeyRotationRepository
    {
        public BitLockerRecoveryKeyRotationRepository(ILiteDatabaseAsync db) : base(db)
        {
        }

        public override Task<int> DeleteManyAsync(ICollection<BitLockerRecoveryKeyRotationModel> collection)
        {
            // The lambda is passed to LiteDB as a delete filter, so the deletion runs in one call.
            return DbSet.DeleteManyAsync(e => collection.Contains(e));
        }
    }
}
