/*
 * Prepares and opens the password-protected LiteDB file behind the queue. SetupDatabase rejects an
 * empty password and creates the file's directory. It then runs CheckAndDeleteDb under the policy
 * from RetryPolicy, and that method opens the file through IsDatabaseKeyValid. Only on the first
 * attempt does a failed open delete the file, so a later attempt can start fresh. The GetDatabase
 * and GetAsyncDatabase overloads build the same connection string and return a sync or async
 * connection, which the caller then owns and disposes.
 */
namespace LanvaRen.UEM.Messaging.PersistentQueueLiteDB
{
    using System;
    using System.IO;
    using System.Threading.Tasks;

    using global::LiteDB;

    using global::LiteDB.Async;

    using global::Polly;

    using Microsoft.Extensions.Logging;

    internal sealed class DatabaseSetupHelper
    {
        private readonly FileSystemWrapper fileSystemWrapper;

        private readonly ILogger<DatabaseSetupHelper> logger;

        /// <summary>
        /// IsDatabaseKeyValid raises a database's UserVersion to this value when it opens the file.
        /// </summary>
        private readonly int dbVersion = 1;

        public DatabaseSetupHelper(FileSystemWrapper fileSystemWrapper, ILogger<DatabaseSetupHelper> logger)
        {
            this.fileSystemWrapper = fileSystemWrapper;
            this.logger = logger;
        }

        public bool SetupDatabase(IConfigurePersistentQueueLiteDb config)
        {
            return this.SetupDatabase(config.GetDbPath(), config.GetDbPassword());
        }

        public bool SetupDatabase(string dbFile, string password)
        {
            this.logger.LogInformation("Setting Up Database: {0}", dbFile);
            // Both onRetryAction and the executed lambda capture this variable. It starts true, so
            // the first check may delete a broken file, and the retry callback clears it so later
            // attempts only re-check.
            bool firstAttempt = true;

            // An empty password fails before any directory or file work is done.
            if (string.IsNullOrEmpty(password))
            {
                this.logger.LogError("Failed to get or generate db password for: {0}", dbFile);
                return false;
            }

            // Create directory for db file.
            string directory = Path.GetDirectoryName(dbFile);
            if (!this.fileSystemWrapper.IsDirectoryExists(directory))
            {
                this.fileSystemWrapper.CreateDirectory(directory);
            }

            Func<DelegateResult<bool>, TimeSpan, int, Context, Task> onRetryAction = (result, timespan, retryAttempt, context) =>
            {
                this.logger.LogWarning("Failed to Setup Database. Will retry once with fresh db.");
                // This only logs. How many retries happen, and on which results, is decided by the
                // policy that RetryPolicy returns.
                if (retryAttempt == 3)
                {
                    this.logger.LogError("Failed to Setup Database. Will not retry.");
                }

                firstAttempt = false;
                return Task.CompletedTask;
            };

            // The lambda reads firstAttempt each time it runs, so it sees the value set by the
            // latest retry callback. The bool from CheckAndDeleteDb becomes SetupDatabase's
            // result.
            return RetryPolicy.GetTransientRetryPolicy(onRetryAction).Execute(() => this.CheckAndDeleteDb(dbFile, password, firstAttempt));
        }

        public LiteDatabase GetDatabase(IConfigurePersistentQueueLiteDb config)
        {
            return new LiteDatabase(this.GetConnectionString(config.GetDbPath(), config.GetDbPassword()));
        }

        public LiteDatabase GetDatabase(string dbFile, string password)
        {
            return new LiteDatabase(this.GetConnectionString(dbFile, password));
        }

        public LiteDatabaseAsync GetAsyncDatabase(IConfigurePersistentQueueLiteDb config)
        {
            return new LiteDatabaseAsync(this.GetConnectionString(config.GetDbPath(), config.GetDbPassword()));
        }

        public LiteDatabaseAsync GetAsyncDatabase(string dbFile, string password)
        {
            return new LiteDatabaseAsync(this.GetConnectionString(dbFile, password));
        }

        private string GetConnectionString(string dbFile, string password)
        {
            // The file name and password are embedded between single quotes. Connection='direct'
            // asks LiteDB for its direct connection mode instead of shared mode.
            return $"FileName='{dbFile}';Password='{password}';Connection='direct'";
        }

        private bool IsDatabaseKeyValid(string databasePath, string password)
        {
            this.logger.LogInformation("Verifying db key for: {0}", databasePath);
            bool isDBHealthy = false;
            try
            {
                // A LiteException thrown while opening or reading leaves isDBHealthy false. Any
                // other exception propagates to CheckAndDeleteDb.
                using (LiteDatabase dbAsync = new LiteDatabase(this.GetConnectionString(databasePath, password)))
                {
                    // With dbVersion at 1, a new file at UserVersion 0 is stamped 1 and the loop
                    // ends. A file already at 1 skips the loop.
                    while (dbAsync.UserVersion < this.dbVersion)
                    {
                        if (dbAsync.UserVersion < 1)
                        {
                            dbAsync.UserVersion = 1;
                        }
                    }

                    this.logger.LogInformation("LiteDB User Version = {0}", dbAsync.UserVersion);
                }

                isDBHealthy = true;
            }
            catch (LiteException exc)
            {
                this.logger.LogError(exc, "Database is not accessible.");
            }

            this.logger.LogInformation("Db key valid: {0} for file: {1}", isDBHealthy, databasePath);
            return isDBHealthy;
        }

        private bool CheckAndDeleteDb(string dbFile, string password, bool deleteOnError)
        {
            this.logger.LogInformation("Check database health of: {0}", dbFile);
            try
            {
                if (!this.IsDatabaseKeyValid(dbFile, password))
                {
                    // The file is deleted only on the first attempt and only when it exists. False
                    // is returned either way, so the failed check is reported to the policy.
                    if (deleteOnError && this.fileSystemWrapper.IsFileExists(dbFile))
                    {
                        this.logger.LogWarning("Deleting db due to failed key check: {0}", dbFile);
                        // The file is removed through a directory search that uses the file name
                        // as the pattern.
                        this.fileSystemWrapper.SearchAndDeleteFiles(Path.GetDirectoryName(dbFile), Path.GetFileName(dbFile));
                    }

                    return false;
                }

                return true;
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Check database health of {0} Failed !", dbFile);
                return false;
            }
        }
    }
}
