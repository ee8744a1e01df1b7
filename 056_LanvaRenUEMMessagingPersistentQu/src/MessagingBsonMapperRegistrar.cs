/*
 * Registers global LiteDB mappings: Uuid becomes Message's document id and Id becomes
 * SubscriberOffset's, both with auto-id enabled.
 */
using System.Diagnostics.CodeAnalysis;
using LiteDB;

namespace LanvaRen.UEM.Messaging.PersistentQueueLiteDB
{
    using LanvaRen.UEM.Messaging.DbPersistentQueue;

    internal static class MessagingBsonMapperRegistrar
    {
        [ExcludeFromCodeCoverage]
        internal static void RegisterMappings()
        {
            BsonMapper.Global.Entity<Message>().Id(oid => oid.Uuid, true);
            BsonMapper.Global.Entity<SubscriberOffset>().Id(oid => oid.Id, true);
        }
    }
}
