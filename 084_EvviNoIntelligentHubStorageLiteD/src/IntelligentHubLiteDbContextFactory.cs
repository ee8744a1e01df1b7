/*
 * Builds the database context lazily and caches it, so callers of CreateDbContext share one
 * context, one open database and one single-slot semaphore. On first use it obtains the encryption
 * key, retrying after cryptographic failures by deleting the key management file and the database
 * file. It then opens the context and runs the migration. If the migration throws, the context is
 * disposed and dropped, null is returned, and the next call starts over.
 */
using Microsoft.Extensions.Logging;
using Polly;
using System.Security.Cryptography;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Storage.Contract;
using EvviNo.IntelligentHub.Storage.LiteDb.Wrapper;
using EvviNo.Sdk.Security.KeyManagement;

namespace EvviNo.IntelligentHub.Storage.LiteDb
{
    /// <summary>
    /// Provides LiteDb DB context instances.
    /// </summary>
    public class IntelligentHubLiteDbContextFactory : IIntelligentHubDbContextFactory
    {
        /// <summary>
        /// Shared by every context this factory creates and by all of their repositories.
        /// </summary>
        private readonly SemaphoreSlim dbLock = new SemaphoreSlim(1, 1);

        public IntelligentHubLiteDbContextFactory(ILogger<IntelligentHubLiteDbContextFactory> logger,
                                                  ILoggerFactory loggerFactory,
                                                  IDbConfiguration dbconfiguration,
                                                  IKeyManager2 keyManager,
                                                  IFileSystemWrapper fileSystemWrapper)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(loggerFactory, nameof(loggerFactory));
            Validator.ValidateObject(dbconfiguration, nameof(dbconfiguration));
            Validator.ValidateObject(keyManager, nameof(keyManager));
            Validator.ValidateObject(fileSystemWrapper, nameof(fileSystemWrapper));
            this.Logger = logger;
            this.LoggerFactory = loggerFactory;
            this.Dbconfiguration = dbconfiguration;
            this.KeyManager = keyManager;
            this.FileSystemWrapper = fileSystemWrapper;
        }

        /// <inheritdoc />
        public bool MigrationCompleted { get; private set; }

        private IDbConfiguration Dbconfiguration { get; }

        /// <summary>
        /// Null until CreateDbContext succeeds, and null again after a failed migration.
        /// </summary>
        private IIntelligentHubDbContext? DbContext { get; set; }

        private IFileSystemWrapper FileSystemWrapper { get; }

        private IKeyManager2 KeyManager { get; }

        private ILogger<IntelligentHubLiteDbContextFactory> Logger { get; }

        private ILoggerFactory LoggerFactory { get; }

        /// <inheritdoc />
        public IIntelligentHubDbContext? CreateDbContext()
        {
            if (this.DbContext == null)
            {
                var dbPath = Path.Combine(this.Dbconfiguration.FolderLocation, this.Dbconfiguration.DbName);
                // The key is obtained before the existence check because the retry path may delete
                // the database file, which then counts as a first creation below.
                var key = GetDataBaseEncryptionKey(dbPath);

                // check if the database exists
                var isDbFirstCreation = !this.FileSystemWrapper.IsFileExists(dbPath);
                // The database is opened outside the try block, so an exception from this
                // constructor propagates to the caller and nothing is cached.
                this.DbContext = new IntelligentHubLiteDbContext(this.LoggerFactory.CreateLogger<IntelligentHubLiteDbContext>(), dbPath, key, this.dbLock);
                try
                {
                    // MigrationCompleted is false on the first creation, so Migrate runs then; it
                    // also runs again after a failed attempt, because the flag is set only after
                    // Migrate returns.
                    if (isDbFirstCreation || !this.MigrationCompleted)
                    {
                        this.DbContext.Migrate(); // Apply necessary schema changes to the db. Need to be done only once
                        this.MigrationCompleted = true;
                    }

                    return this.DbContext;
                }
                catch (Exception e)
                {
                    // On failure the context is closed, disposed and dropped from the cache, so
                    // this call returns null and a later call creates a new context.
                    this.Logger.LogError(e, nameof(CreateDbContext));
                    this.DbContext?.Close(); // close and dispose db context
                    (this.DbContext as IDisposable)?.Dispose();
                    this.DbContext = null;
                }
            }

            // On later calls this returns the cached context; after the catch block it returns
            // null.
            return this.DbContext;
        }

        /// <summary>
        /// Polly retries the key lookup up to three times when a CryptographicException is thrown
        /// directly or as an inner exception, giving four attempts in all. onRetry runs before each
        /// retry, and if the fourth attempt also fails, the exception propagates out of
        /// CreateDbContext.
        /// </summary>
        private string GetDataBaseEncryptionKey(string dbConfigurationPath)
        {
            // Generate database key
            return Policy.HandleInner<CryptographicException>()
                         .Retry(
                            retryCount: 3,
                            onRetry: (exception, retryCount) =>
                            {
                                this.Logger.LogWarning("Due to decryption failure, {RetryCount} attempt deleting keymanagement file and database file", retryCount);
                                // Blocks on the async deletion so the file is gone before the next
                                // attempt runs.
                                KeyManager.DeleteKeyManagementFileAsync().Wait();

                                // The database file is removed together with the key management
                                // file, so the next attempt does not find a database left over
                                // from the earlier key.
                                if (this.FileSystemWrapper.IsFileExists(dbConfigurationPath))
                                {
                                    this.FileSystemWrapper.DeleteFile(dbConfigurationPath);
                                }
                            })
                         .Execute(() => this.Dbconfiguration.GetDBEncryptionKey());
        }
    }
}
