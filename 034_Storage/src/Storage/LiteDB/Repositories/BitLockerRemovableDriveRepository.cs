/*
 * Keeps removable drive records in a LiteDB collection, with collection deletes matched on volume
 * identifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Model;
using LiteDB.Async;
using Storage.LiteDB.Repositories;

namespace Storage.LiteDB.Repositories
{
    public class BitLockerRemovableDriveRepository : GenericRepositoryAsync<BitlockerRemovableDriveModel>, IBitLockerRemovableDriveRepository 
    {
        public BitLockerRemovableDriveRepository(ILiteDatabaseAsync db) : base(db)
        {
        }

        public override Task<int> DeleteManyAsync(ICollection<BitlockerRemovableDriveModel> collection)
        {
            // Only VolumeIdentifier is compared, so a stored drive is removed when any passed
            // drive has the same identifier, even if other fields differ.
            return DbSet.DeleteManyAsync(e => collection.Select(item => item.VolumeIdentifier).Contains(e.VolumeIdentifier));
        }
    }
}
