/*
 * Payload entry keyed by a long Id, with its payload type, a deduplication key and the payload
 * data as a string.
 */
using LiteDB;

namespace Core.Model
{
    public class WriteAheadStoreModel
    {
        [BsonId]
        public long Id { get; set; }

        public string PayloadType { get; set; }

        public string DeduplicationKey { get; set; }

        public string PayloadData { get; set; }

    }
}
