/*
 * Stores entitlements on the generic repository with AppId mapped as the document id, so deletes
 * and upserts match entitlements by AppId.
 */
using LiteDB;
using EvviNo.IntelligentHub.Storage.Contract.Models;
using EvviNo.IntelligentHub.Storage.Contract.Repositories;

namespace EvviNo.IntelligentHub.Storage.LiteDb.Repositories
{
    /// <inheritdoc cref="IEntitlementsRepository"/>
    public class EntitlementsRepository : GenericRespository<Entitlement>, IEntitlementsRepository
    {
        /// <inheritdoc />
        public EntitlementsRepository(LiteDatabase dataContext, SemaphoreSlim dbLock)
            : base(dataContext, dbLock)
        {
            BsonMapper.Global.Entity<Entitlement>()
                .Id(x => x.AppId);
        }
    }
}
