/*
 * Sets options on the shared global LiteDB mapper, so every collection mapped through it stores
 * strings unchanged and enums as integers.
 */
using System;
using LiteDB;

namespace EvviNo.Hub.Storage.LiteDB
{
    public static class BsonMapping
    {
        public static void SetGlobalMapperProperties()
        {
            BsonMapper.Global.EmptyStringToNull = false;
            BsonMapper.Global.TrimWhitespace = false;
            BsonMapper.Global.EnumAsInteger = true;
            // A DateTimeOffset is stored as a sub-document of clock-time ticks and offset ticks,
            // and read back from both, so 10:00 at +02:00 comes back as 10:00 at +02:00.
            BsonMapper.Global.RegisterType<DateTimeOffset>(
                obj =>
                {
                    var dt = new BsonDocument();
                    dt["DateTime"] = obj.DateTime.Ticks;
                    dt["Offset"] = obj.Offset.Ticks;
                    return dt;
                },
                doc => new DateTimeOffset(doc["DateTime"].AsInt64, new TimeSpan(doc["Offset"].AsInt64)));

        }
    }
}
