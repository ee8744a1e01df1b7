/*
 * Stores provisioning jobs in LiteDB, with PolicyJobId registered as the document id in the global
 * mapper before the first instance is built.
 */
using LiteDB;
using LiteDB.Async;
using Storage.LiteDB.Repositories;
using Core.Model;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.Products
{
    public class ProvisionJobRepository
        : GenericRepositoryAsync<ProvisionJobModel>, IProvisionJobRepository
    {
        static ProvisionJobRepository()
        {
            BsonMapper.Global.Entity<ProvisionJobModel>().Id(oid => oid.PolicyJobId, true);
            // auto-increment
        }

        public ProvisionJobRepository(ILiteDatabaseAsync db) : base(db)
        {
        }
    }
}
