/*
 * Binds the synchronous base repository to Message, so its documents live in a collection named
 * Message.
 */
using System.Diagnostics.CodeAnalysis;
using LanvaRen.UEM.Messaging.DbPersistentQueue;
using LiteDB;

namespace LanvaRen.UEM.Messaging.PersistentQueueLiteDB.Repositories
{
    [ExcludeFromCodeCoverage]
    internal sealed class MessageRepository : BaseRepository<Message>
    {
        public MessageRepository(LiteDatabase db)
            : base(db)
        {
        }
    }
}
