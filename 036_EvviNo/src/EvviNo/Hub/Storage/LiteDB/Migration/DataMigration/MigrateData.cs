/*
 * Provides the shared LiteDB plumbing for migrating the collection that stores type T, which is
 * named after T's simple name. A subclass decides what to do through IsMigrationRequired and
 * MigrateAsync. Its usual path is: RenameTable moves the live collection to "<Name>Temp",
 * GetDataSet reads the old rows, InsertAllAsync writes them into a fresh "<Name>" collection, and
 * DropTable removes the temp copy. On failure, RevertTable puts the temp copy back under the live
 * name. All helpers share the one database handle opened in the constructor and closed by Dispose.
 */
namespace EvviNo.Hub.Storage.LiteDB.Migration.DataMigration
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;

    using global::LiteDB;

    using Microsoft.Extensions.Logging;

    using Provider.LiteDB;

    using EvviNo.Hub.Logging;
    using EvviNo.Hub.Win32Agent.Common.Util;

    /// <summary>
    /// Migrating a lite db
    /// </summary>
    /// <typeparam name = "T" >Type</typeparam>
    public abstract class MigrateData<T> : IMigrateData, IDisposable
        where T : class
    {
        /// <summary>
        /// Opened once per instance and used by every helper below.
        /// </summary>
        private readonly ILiteDatabase db;

        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="MigrateData{T}"/> class.
        /// </summary>
        /// <param name="dbContext">Database Context</param>
        protected MigrateData(IDbContext dbContext)
        {
            Enforce.NotNull(dbContext, nameof(dbContext));
            var dbFilePath = dbContext.DbFilePath;
            Enforce.NotNullOrWhitespace(dbFilePath, nameof(dbContext.DbFilePath));
            var dir = Path.GetDirectoryName(dbFilePath);

            // The database file's folder must exist before LiteDatabase can open or create the
            // file in it.
            Directory.CreateDirectory(dir);

            var logger = Log.CreateLogger<T>();
            // A failure while opening or reading the version is logged with its exception and
            // rethrown as an InvalidOperationException that carries only the message.
            try
            {
                this.db = new LiteDatabase(dbContext.GetConnectionString());
                logger.LogInformation("Checking db version: {dbVersion}", this.db.UserVersion);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Db provider creation failed");
                throw new InvalidOperationException("Db provider creation failed");
            }
        }

        /// <inheritdoc/>
        public Task<int> InsertAllAsync(IEnumerable<T> collection)
            {
            var type = typeof(T);
            // Writes go to the live collection named after T, not the temp one; ObjectId auto ids
            // only apply to documents whose id is empty.
            var dbSet = this.db.GetCollection<T>(type.Name, BsonAutoId.ObjectId);

            return Task.Run(
                () =>
                    {
                    // The sequence is enumerated inside the background task; a null or empty
                    // sequence returns 0 without touching the database, otherwise the InsertBulk
                    // count is returned.
                    return collection == null || !collection.Any() ? 0 : dbSet.InsertBulk(collection);
                    });
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing">Disposing</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Only the explicit Dispose path closes the database handle.
                    this.db?.Dispose();
                }
            }

            this.disposed = true;
        }

        /// <summary>
        /// Get
        /// </summary>
        /// <returns>Return</returns>
        protected ILiteCollection<BsonDocument> Get()
        {
            var type = typeof(T);
            // Untyped view of the live collection, so subclasses can inspect raw fields such as
            // _id, or see which properties are absent, before mapping to T.
            return this.db.GetCollection(type.Name);
        }

        /// <summary>
        /// Gets Dataset
        /// </summary>
        /// <returns>Return</returns>
        protected ILiteCollection<T> GetDataSet()
        {
            var type = typeof(T);
            // Reads the temp copy made by RenameTable, so it is empty when no rename has happened.
            return this.db.GetCollection<T>($"{type.Name}Temp");
        }

        /// <summary>
        /// Gets Dataset
        /// </summary>
        /// <typeparam name="TU">Class</typeparam>
        /// <returns>Result</returns>
        protected ILiteCollection<TU> GetDataSet<TU>()
            where TU : class
        {
            var type = typeof(TU);
            return this.db.GetCollection<TU>($"{type.Name}Temp");
        }

        /// <summary>
        /// Gets Dataset
        /// </summary>
        /// <typeparam name="TU">Class</typeparam>
        /// <returns>Result</returns>
        protected ILiteCollection<TU> GetDataSetFromTable<TU>()
            where TU : class
        {
            var type = typeof(TU);
            // Unlike GetDataSet, reads a live collection in place; used for companion tables such
            // as the user map.
            return this.db.GetCollection<TU>($"{type.Name}");
        }

        /// <summary>
        /// Rename table
        /// </summary>
        /// <returns>Return</returns>
        protected bool RenameTable()
        {
            var type = typeof(T);
            // Example: for T = LookUpValueModel, "LookUpValueModel" becomes
            // "LookUpValueModelTemp". Subclasses only go on when the returned bool is true.
            return this.db.RenameCollection(type.Name, $"{type.Name}Temp");
        }

        /// <summary>
        /// Drop table
        /// </summary>
        /// <returns>Return</returns>
        protected bool DropTable()
        {
            var type = typeof(T);
            return this.db.DropCollection($"{type.Name}Temp"); // dropping Temp table
        }

        /// <summary>
        /// Revert table
        /// </summary>
        /// <returns>Return</returns>
        protected bool RevertTable()
        {
            var type = typeof(T);
            // Acts only when a temp copy exists; a partly filled live collection is dropped first
            // so the rename back can succeed. Returns false when there is nothing to revert.
            if (this.db.CollectionExists($"{type.Name}Temp"))
            {
                if (this.db.CollectionExists($"{type.Name}"))
                {
                    this.db.DropCollection($"{type.Name}");
                }

                return this.db.RenameCollection($"{type.Name}Temp", $"{type.Name}");
            }

            return false;
        }

        /// <summary>
        /// Update document
        /// </summary>
        /// <param name="document">Document</param>
        /// <returns>Status</returns>
        protected bool UpdateDocument(BsonDocument document)
        {
            // Matches on the document's _id in the live collection and returns false when no
            // document has that id.
            return this.Get().Update(document);
        }

        /// <inheritdoc/>
        public abstract bool IsMigrationRequired();

        /// <inheritdoc />>
        public abstract Task<bool> MigrateAsync();
    }
}
