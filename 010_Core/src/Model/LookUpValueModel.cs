/*
 * Name-value pair stored in LiteDB with Name as the key, so each name holds one value.
 */
using LiteDB;

namespace Core.Model
{
    public class LookUpValueModel
    {
        [BsonId]
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
