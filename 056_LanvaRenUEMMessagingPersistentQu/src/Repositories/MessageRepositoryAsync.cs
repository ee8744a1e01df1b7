/*
 * Binds the asynchronous base repository to Message, using the LiteDB.Async database and a
 * collection named Message.
 */
using System.Diagnostics.CodeAnalysis;
using LanvaRen.UEM.Messaging.DbPersistentQueue;
using LiteDB.Async;

namespace LanvaRen.UEM.Messaging.PersistentQueueLiteDB.Repositories
{
    [ExcludeFromCodeCoverage]
    internal sealed class MessageRepositoryAsync : BaseRepositoryAsync<Message>
    {
        public MessageRepositoryAsync(LiteDatabaseAsync db)
            : base(db)
        {
        }
    }
}
