// Stand-in for the LiteDB.Async package, which the registry does not serve: the members the parts
// call, each handing on to the synchronous API of the served LiteDB 5 on a pool thread.
using System;

namespace LiteDB.Async
{
    public interface ILiteDatabaseAsync : IDisposable
    {
        /// <summary>The database's user version (schema version the program keeps).</summary>
        int UserVersion { get; set; }

        ILiteCollectionAsync<T> GetCollection<T>(string name);
    }

    public class LiteDatabaseAsync : ILiteDatabaseAsync
    {
        private readonly LiteDatabase db;

        public LiteDatabaseAsync(string connectionString)
        {
            db = new LiteDatabase(connectionString);
        }

        public int UserVersion
        {
            get => db.UserVersion;
            set => db.UserVersion = value;
        }

        public ILiteCollectionAsync<T> GetCollection<T>(string name)
            => new LiteCollectionAsync<T>(db.GetCollection<T>(name));

        public void Dispose() => db.Dispose();
    }
}
