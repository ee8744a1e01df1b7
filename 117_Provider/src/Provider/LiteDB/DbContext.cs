/*
 * Holds the database file path and a lazily decrypted password, builds the LiteDB connection
 * string from them, and hands out one shared LiteDbContextAsync. GetAsyncStorageContext creates
 * that context on its first call under a semaphore and returns the cached instance afterward.
 * Assigning null to DbPassword drops the cached context so the next call builds a fresh one, and
 * Dispose releases that context's database.
 */
using Storage.Contexts;
using System;
using System.Threading;
using VELVEREN.Win32.Utilities.GenericHelper;

namespace Provider.LiteDB
{
    public class DbContext : IDbContext, IDisposable
    {
        private readonly IHelper helper;
        private LiteDbContextAsync liteDbContextAsync;
        private bool disposedValue;
        private string dbPassword;

        public string DbPassword
        {
            get
            {
                // Null means the password is not loaded yet, so the helper is asked for the
                // decrypted key on first read and again after null has been assigned.
                if (dbPassword == null)
                {
                    dbPassword = helper.GetDecryptedDatabaseKey();
                }
                return dbPassword;
            }
            set
            {
                dbPassword = value;
                // device unenrolled since db initialization
                if (value == null)
                {
                    liteDbContextAsync = null;
                }
            }

        }

        public string DbFilePath { get; set; }
        private readonly SemaphoreSlim dbContextCreationLock = new SemaphoreSlim(1, 1);
        public DbContext(IHelper helper, string dbPassword = null)
        {
            this.dbPassword = dbPassword;
            this.helper = helper;
            // The path is copied once here, so later changes to the helper's path have no effect
            // unless DbFilePath is set.
            this.DbFilePath = this.helper.DbFilePath;
        }

        public string GetConnectionString()
        {
            // Shared connection mode lets separate database instances and processes open the same
            // file. The password is read through DbPassword, so building this string can trigger
            // decryption.
            return "FileName=" + DbFilePath + ";Password='" + DbPassword + "';Connection='Shared';auto-rebuild=true";
        }

        public ILiteDbContextAsync GetAsyncStorageContext()
        {
            // This is double-checked creation: the unlocked test skips the semaphore once the
            // context exists, and the repeat test inside the lock stops two concurrent first
            // callers from each creating one.
            if (liteDbContextAsync is null)
            {
                try
                {
                    dbContextCreationLock.Wait();
                    // Returning the existing instance if it is available.
                    if (liteDbContextAsync is null)
                    {
                        // Since many providers are registered as singleton this object will be a singleton object.
                        // All providers share the same LiteDbContextAsync instance.
                        liteDbContextAsync = new LiteDbContextAsync(this);
                    }
                }
                finally
                {
                    dbContextCreationLock.Release();
                }
            }
            return liteDbContextAsync;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The disposedValue flag makes repeated Dispose calls no-ops.
            if (!disposedValue)
            {
                if (disposing)
                {
                    liteDbContextAsync?.Database?.Dispose();
                    liteDbContextAsync = null;
                }

                disposedValue = true;
            }
        }
    }
}
