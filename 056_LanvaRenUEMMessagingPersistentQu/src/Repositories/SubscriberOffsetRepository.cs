/*
 * Binds the synchronous base repository to SubscriberOffset, storing its documents in a collection
 * named SubscriberOffset.
 */
using System.Diagnostics.CodeAnalysis;
using LanvaRen.UEM.Messaging.DbPersistentQueue;
using LiteDB;

namespace LanvaRen.UEM.Messaging.PersistentQueueLiteDB.Repositories
{
    [ExcludeFromCodeCoverage]
    internal sealed class SubscriberOffsetRepository : BaseRepository<SubscriberOffset>
    {
        public SubscriberOffsetRepository(LiteDatabase db)
            : base(db)
        {
        }
    }
}
