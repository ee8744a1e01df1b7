/*
 * Prepares and checks encrypted local database files, either LiteDB or SQLite, choosing the engine
 * by a .sqlite path suffix. SetupDatabase gets the decrypted key and calls CheckAndDeleteDb, which
 * tests the key through IsDatabaseKeyValid. When that test fails, it deletes the file set, which
 * allows one more pass on a fresh file. The key counts as valid only if the file opens with the
 * password and, for SQLite, a version table can be queried. ResetDBPassword rebuilds a LiteDB file
 * under a new password and confirms the change by reopening the file.
 */
using System;
using System.Data.SQLite;
using System.IO;
using Microsoft.Extensions.Logging;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using LiteDB;
using LiteDB.Engine;

namespace Storage.LiteDB.DatabaseHelper
{
    public class DatabaseSetupHelper : IDatabaseSetupHelper
    {
        private readonly IHelper helper;
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly ILogger<DatabaseSetupHelper> logger;
        private readonly IRegistryManager registryManager;

        /// <summary>
        /// Stores the injected services as given; none of them is null-checked here.
        /// </summary>
        public DatabaseSetupHelper(IHelper helper, IFileSystemWrapper fileSystemWrapper, ILogger<DatabaseSetupHelper> logger, IRegistryManager registryManager)
        {
            this.helper = helper;
            this.fileSystemWrapper = fileSystemWrapper;
            this.logger = logger;
            this.registryManager = registryManager;
        }

        public bool SetupDatabase(string dbFile, string keyName)
        {
            logger.LogInformation("Setting Up Database: {dbFile}", dbFile);
            // canCreateNewDb is true only on the first pass, so only that pass may delete files,
            // and the loop runs at most twice.
            bool canCreateNewDb = true;
            bool retryDatabaseSetup = true;
            bool result = false;
            fileSystemWrapper.CreateDirectory(Path.GetDirectoryName(dbFile));

            // The key must be present before any database check; an empty result ends setup with
            // false.
            string password = helper.GetDecryptedDatabaseKey(keyName);
            if (password.IsNullOrEmpty())
            {
                logger.LogError("Failed to get or generate db password for: {dbFile}", dbFile);
                return false;
            }
            while (retryDatabaseSetup)
            {
                try
                {
                    result = CheckAndDeleteDb(dbFile, password, canCreateNewDb);
                    // Example: a wrong key on pass one gives result false with canCreateNewDb
                    // true, so files are deleted and retry is true. On pass two, canCreateNewDb is
                    // false, so retry becomes false whatever the result.
                    retryDatabaseSetup = !result & canCreateNewDb;
                }
                catch (Exception ex)
                {
                    // An exception on pass one leaves retryDatabaseSetup at its starting true, so
                    // one more pass follows, even if deletion stopped part way.
                    if (canCreateNewDb)
                    {
                        logger.LogWarning(ex, "Failed to Setup Database. Will retry once with fresh db.");
                    }
                    else
                    {
                        retryDatabaseSetup = false;
                        logger.LogError(ex, "Failed to Setup Database. Will not retry.");
                    }
                }
                // SQLite files get a single pass: the check may still delete them, but no fresh
                // attempt follows.
                if (dbFile.EndsWith(".sqlite"))
                {
                    retryDatabaseSetup = false;
                }
                canCreateNewDb = false;
            }
            return result;
        }

        public bool IsDatabaseKeyValid(string databasePath, string password)
        {
            logger.LogInformation("Verifying db key for: {databasePath}", databasePath);
            // The suffix check is case-sensitive, so a name ending .SQLITE takes the LiteDB path.
            if (databasePath.EndsWith(".sqlite"))
            {
                return IsSqliteDbKeyValid(databasePath, password);
            }
            return TryOpenLiteDatabase(databasePath, password);
        }

        public bool TryOpenLiteDatabase(string databasePath, string password, bool addDirectoryCreateCheckIfNotExists = true)
        {
            bool result = false;
            try
            {
                if (addDirectoryCreateCheckIfNotExists)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(databasePath));
                }
                // Opening the file and reading UserVersion is the key test; any failure, a wrong
                // password included, is caught below and yields false.
                global::LiteDB.ConnectionString connectionString = new($"FileName={databasePath};Password='{password}';Connection='Shared';auto-rebuild=true");
                using (global::LiteDB.LiteDatabase liteDatabase = new (connectionString))
                {
                    logger.LogInformation("LiteDB User Version = {userVersion}", liteDatabase.UserVersion);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Database is not accessible: {databasePath}", databasePath);
                // result is already false
            }
            logger.LogInformation("Db key valid: {isValid} for file: {databasePath}", result, databasePath);
            return result;
        }

        /// <summary>
        /// Success is judged by reopening the file with newPassword, so the normal path and the
        /// INVALID_PASSWORD case end in the same check; any other exception returns false without
        /// that check.
        /// </summary>
        public bool ResetDBPassword(string dbFile, string keyName, string newPassword, string currentPassword)
        {
            try
            {
                var connectionString = new ConnectionString($"FileName={dbFile};Password='{currentPassword}';Connection='Shared'; auto-rebuild=true");
                using (var database = new LiteDatabase(connectionString))
                {
                    RebuildOptions rebuildOptions = new()
                    {
                        Password = newPassword
                    };
                    database.Rebuild(rebuildOptions);
                }
            }
            catch (global::LiteDB.LiteException ex) when (ex.ErrorCode == global::LiteDB.LiteException.INVALID_PASSWORD)
            {
                logger.LogWarning("LiteDB threw an INVALID_PASSWORD exception during password reset. Ignoring it since the reset operation still completes successfully.");
                return this.TryOpenLiteDatabase(dbFile, newPassword);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Reset DB password failed");
                return false;
            }
            return this.TryOpenLiteDatabase(dbFile, newPassword);
        }

        public void DeleteLiteDbBackupFiles(string dbFilePath)
        {
            logger.LogInformation("Deleting LiteDB Backup file created for {filepath}.", dbFilePath);
            // Example: db\store.db gives db\store-backup.litedb, and only that one file is
            // removed.
            string backupFile = Path.Combine(fileSystemWrapper.GetDirectoryName(dbFilePath), fileSystemWrapper.GetFileNameWithoutExtension(dbFilePath) + "-backup.litedb");
            fileSystemWrapper.DeleteFile(backupFile, false);
        }

        public bool CheckAndDeleteDb(string dbFile, string password, bool deleteOnError)
        {
            logger.LogInformation("Check database health of: {dbFile}", dbFile);
            // The method returns the key check, not the outcome of deletion, so a deleted database
            // still reports false and that drives the retry in SetupDatabase.
            var isValidKey = IsDatabaseKeyValid(dbFile, password);
            if (!isValidKey)
            {
                if (deleteOnError && fileSystemWrapper.IsFileExists(dbFile))
                {
                    logger.LogWarning("Deleting db due to failed key check: {dbFile}", dbFile);
                    // The pattern is the base name followed by *, so besides store.db it also
                    // matches names such as store-log.db or store2.txt in the same folder.
                    var filesToDelete = fileSystemWrapper.GetFiles(Path.GetDirectoryName(dbFile), Path.GetFileNameWithoutExtension(dbFile) + "*");
                    foreach (var file in filesToDelete)
                    {
                        fileSystemWrapper.DeleteFile(file, false);
                    }
                }
            }
            return isValidKey;
        }

        private bool IsSqliteDbKeyValid(string databasePath, string password)
        {
            bool result = false;
            try
            {
                // The path is made relative to the application base directory and prefixed with
                // |DataDirectory|, so it points at the intended file only where that token
                // resolves to the base directory.
                string relativePath = Helper.GetRelativePath(AppDomain.CurrentDomain.BaseDirectory, Path.GetDirectoryName(databasePath));
                using (SQLiteConnection connection = new("data source=|DataDirectory|\\" + Path.Combine(relativePath, Path.GetFileName(databasePath)) + ";password=" + password))
                {
                    connection.Open();
                    // The query succeeds only if the password opens the file and the
                    // databaseversion table exists; result becomes true once the reader opens,
                    // even when the table has no rows.
                    using (var cmd = new SQLiteCommand("select * from databaseversion", connection))
                    {
                        using (SQLiteDataReader sqlite_datareader = cmd.ExecuteReader())
                        {
                            result = true;
                            if (sqlite_datareader.Read())
                            {
                                logger.LogInformation("Sqlite databsae version = {version}", sqlite_datareader.GetValue(0));
                            }
                            sqlite_datareader.Close();
                        }
                    }
                    connection.Close();
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Database is not accessible.");
                // result is already false
            }
            logger.LogInformation("Db key valid: {isValid} for file: {databasePath}", result, databasePath);
            return result;
        }
    }
}
