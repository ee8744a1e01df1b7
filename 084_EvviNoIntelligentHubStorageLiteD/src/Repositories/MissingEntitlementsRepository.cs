using LiteDB;
using EvviNo.IntelligentHub.Storage.Contract.Models;
using EvviNo.IntelligentHub.Storage.Contract.Repositories;

namespace EvviNo.IntelligentHub.Storage.LiteDb.Repositories
{
    /// <inheritdoc cref="IMissingEntitlementsRepository"/>
    public class MissingEntitlementsRepository : GenericRespository<MissingEntitlement>, IMissingEntitlementsRepository
    {
        /// <inheritdoc />
        public MissingEntitlementsRepository(LiteDatabase dataContext, SemaphoreSlim dbLock)
            : base(dataContext, dbLock)
        {
        }
    }
}
