/*
 * Binds the asynchronous base repository to SubscriberOffset, using the LiteDB.Async database and
 * a collection named SubscriberOffset.
 */
using System.Diagnostics.CodeAnalysis;
using LanvaRen.UEM.Messaging.DbPersistentQueue;
using LiteDB.Async;

namespace LanvaRen.UEM.Messaging.PersistentQueueLiteDB.Repositories
{
    [ExcludeFromCodeCoverage]
    internal sealed class SubscriberOffsetRepositoryAsync : BaseRepositoryAsync<SubscriberOffset>
    {
        public SubscriberOffsetRepositoryAsync(LiteDatabaseAsync db)
            : base(db)
        {
        }
    }
}
