/*
 * Stores the database version string, which is also its LiteDB key.
 */
using LiteDB;

namespace Core.Model
{
    public class DatabaseVersionModel
    {
        [BsonId]
        public string DatabaseVersion { get; set; }
    }
}
