/*
 * Opens one password-protected LiteDB file and exposes four repositories over it. All four are
 * built on the same LiteDatabase and the same semaphore handed in by the caller, so every
 * repository operation on this context runs one at a time through that lock. The constructor
 * validates its inputs, opens the database and builds the repositories. Migrate brings the schema
 * version up to date, ClearRepositoriesAsync empties each collection in turn, and Dispose closes
 * the database; Close does nothing, so the file stays open until Dispose.
 */
using LiteDB;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Storage.Contract;
using EvviNo.IntelligentHub.Storage.Contract.Repositories;
using EvviNo.IntelligentHub.Storage.LiteDb.Migrations;
using EvviNo.IntelligentHub.Storage.LiteDb.Repositories;

namespace EvviNo.IntelligentHub.Storage.LiteDb
{
    /// <summary>
    /// Contains LiteDb DB context for api
    /// </summary>
    public class IntelligentHubLiteDbContext : IIntelligentHubDbContext, IDisposable
    {
        /// <summary>
        /// The caller owns this semaphore and this context never disposes it; every repository
        /// created here receives this same instance.
        /// </summary>
        private readonly SemaphoreSlim dbLock; // This locker is used to allow only one caller to access db at a given time

        /// <summary>
        /// Target schema version for Migrate: a file whose UserVersion is below this value is
        /// migrated up to it.
        /// </summary>
        private readonly int dbVersion = 1;

        private bool disposedValue;

        public IntelligentHubLiteDbContext(ILogger<IntelligentHubLiteDbContext> logger, string filename, string key, SemaphoreSlim dbLock)
        {
            Validator.ValidateString(filename, nameof(filename));
            Validator.ValidateString(key, nameof(key));
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(dbLock, nameof(dbLock));
            this.Logger = logger;

            this.DbName = filename;
            this.dbLock = dbLock;

            // Shared connection mode has LiteDB open and close the file for each operation instead
            // of holding it exclusively, and the key becomes the file password.
            var connectionString = $"Filename={filename};Connection=Shared;Password={key};auto-rebuild=true";

            this.Db = new LiteDatabase(connectionString);

            CreateRepositories();
        }

        /// <inheritdoc cref="IBrandingRepository"/>
        public IBrandingRepository BrandingRepository { get; private set; } = null!;

        /// <inheritdoc cref="IEntitlementsRepository"/>
        public IEntitlementsRepository EntitlementsRepository { get; private set; } = null!;

        /// <inheritdoc cref="IMissingEntitlementsRepository"/>
        public IMissingEntitlementsRepository MissingEntitlementsRepository { get; private set; } = null!;

        /// <inheritdoc cref="ISettingsRepository"/>
        public ISettingsRepository SettingsRepository { get; private set; } = null!;

        private LiteDatabase Db { get; }

        private string DbName { get; }

        private ILogger<IntelligentHubLiteDbContext> Logger { get; }

        /// <inheritdoc />
        public async Task ClearRepositoriesAsync()
        {
            // Each DeleteAll takes and releases the lock on its own, so other callers can run
            // between the four deletions and the clearing is not one atomic step.
            await this.BrandingRepository.DeleteAll();
            await this.MissingEntitlementsRepository.DeleteAll();
            await this.EntitlementsRepository.DeleteAll();
            await this.SettingsRepository.DeleteAll();
        }

        /// <inheritdoc />
        public void Close()
        {
            //// Empty as the context files are created during start up and released only when app is closed
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <inheritdoc/>
        public void Migrate()
        {
            // Example: a new file has UserVersion 0, which is below 1, so DbMigration runs the
            // version 1 step and the file ends at UserVersion 1; a file already at 1 is left
            // untouched.
            if (this.Db.UserVersion < this.dbVersion)
            {
                DbMigration.Migrate(this.Db, this.dbVersion);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes a second Dispose call do nothing, so the database is disposed at most
            // once.
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    this.Db?.Dispose(); // dispose managed state (managed objects)
                }

                this.disposedValue = true;
            }
        }

        /// <summary>
        /// Each repository constructor also registers mappings on the global BsonMapper, so
        /// building another context registers them again.
        /// </summary>
        private void CreateRepositories()
        {
            this.EntitlementsRepository = new EntitlementsRepository(this.Db, this.dbLock);
            this.MissingEntitlementsRepository = new MissingEntitlementsRepository(this.Db, this.dbLock);
            this.SettingsRepository = new SettingRepository(this.Db, this.dbLock);
            this.BrandingRepository = new BrandingRepository(this.Db, this.dbLock);
        }
    }
}
