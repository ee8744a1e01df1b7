/*
 * Keeps BitLocker protector records in LiteDB through the generic async repository. Its bulk
 * delete removes every stored protector that the given collection contains and returns the number
 * deleted.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;
using LiteDB.Async;
using Storage.LiteDB.Repositories;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.BitLocker
{
    public class BitLockerRepository
        : GenericRepositoryAsync<BitLockerProtectorModel>, IBitLockerRepository
    {
        public BitLockerRepository(ILiteDatabaseAsync db) : base(db)
        {            
        }

        public override Task<int> DeleteManyAsync(ICollection<BitLockerProtectorModel> collection)
        {
            return DbSet.DeleteManyAsync(e => collection.Contains(e));
        }
    }
}
