/*
 * Stores per-product file and action records in LiteDB. It overrides both delete forms: a single
 * delete clears a whole product, and a bulk delete removes the listed entities.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;
using LiteDB.Async;
using Storage.LiteDB.Repositories;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.Products
{
    public class FilesAndActionRepository
        : GenericRepositoryAsync<FileAndActionModel>, IFilesAndActionRepository
    {
        public FilesAndActionRepository(ILiteDatabaseAsync db) : base(db)
        {
        }

        public override Task<int> DeleteAsync(FileAndActionModel entity)
        {
            // Matches on ProductId, not the document id. Passing one entity removes every record
            // of that product, and the count may exceed one.
            return DbSet.DeleteManyAsync(e => e.ProductId.Equals(entity.ProductId));
        }

        public override Task<int> DeleteManyAsync(ICollection<FileAndActionModel> collection)
        {
            // Returns the number of stored records that the given collection contains.
            return DbSet.DeleteManyAsync(e => collection.Contains(e));
        }
    }
}
